namespace Global.Statistics
{
    /// <summary>
    /// The stat type.
    /// </summary>
    public enum StatType
    {
        /// <summary>
        /// The working threads.
        /// </summary>
        WorkingThreads,

        /// <summary>
        /// The instance launcher threads.
        /// </summary>
        InstanceLauncherThreads,

        /// <summary>
        /// The project threads launcher.
        /// </summary>
        ProjectThreadsLauncher,

        /// <summary>
        /// The exception during project execution.
        /// </summary>
        ExceptionDuringProjectExecution,

        /// <summary>
        /// The instance collector thread start.
        /// </summary>
        InstanceCollectorThreadStart,

        /// <summary>
        /// The instance collector thread stop.
        /// </summary>
        InstanceCollectorThreadStop,

        /// <summary>
        /// The task manager count of threads.
        /// </summary>
        TaskManagerCountOfThreads,

        /// <summary>
        /// The task category events.
        /// </summary>
        TaskCategoryEvents,

        /// <summary>
        /// The task control events.
        /// </summary>
        TaskControlEvents,

        /// <summary>
        /// The main control events.
        /// </summary>
        MainControlEvents,

        /// <summary>
        /// The group control events.
        /// </summary>
        GroupControlEvents,

        /// <summary>
        /// The pc manager send to check.
        /// </summary>
        PcManagerSendToCheck,

        /// <summary>
        /// The pc manager get from check.
        /// </summary>
        PcManagerGetFromCheck,

        /// <summary>
        /// The pc manager cancel check.
        /// </summary>
        PcManagerCancelCheck,

        /// <summary>
        /// The pc manager put to alive.
        /// </summary>
        PcManagerPutToAlive,

        /// <summary>
        /// The pc manager remove from alive.
        /// </summary>
        PcManagerRemoveFromAlive,

        /// <summary>
        /// The pc manager alive count.
        /// </summary>
        PcManagerAliveCount,

        /// <summary>
        /// The pp manager send proxy to bd.
        /// </summary>
        PpManagerSendProxyToBd,

        /// <summary>
        /// The pp manager get new proxy.
        /// </summary>
        PpManagerGetNewProxy,

        /// <summary>
        /// The pp manager proxy cache.
        /// </summary>
        PpManagerProxyCache,

        /// <summary>
        /// The pp manager last cache update.
        /// </summary>
        PpManagerLastCacheUpdate,

        /// <summary>
        /// The db manager ready proxy.
        /// </summary>
        DbManagerReadyProxy,

        /// <summary>
        /// The db manager all proxy.
        /// </summary>
        DbManagerAllProxy,

        /// <summary>
        /// The checking processors.
        /// </summary>
        CheckingProcessors,

        /// <summary>
        /// The compiled projects.
        /// </summary>
        CompiledProjects,

        /// <summary>
        /// The pp thread sleep 0.
        /// </summary>
        PpThreadSleep0,

        /// <summary>
        /// The pp thread sleep 1.
        /// </summary>
        PpThreadSleep1,

        /// <summary>
        /// The pp thread sleep 2.
        /// </summary>
        PpThreadSleep2,

        /// <summary>
        /// The pp thread sleep 3.
        /// </summary>
        PpThreadSleep3,

        /// <summary>
        /// The pp thread sleep 4.
        /// </summary>
        PpThreadSleep4,

        /// <summary>
        /// The pp thread try to get task.
        /// </summary>
        PpThreadTryToGetTask,

        /// <summary>
        /// The pp thread got task.
        /// </summary>
        PpThreadGotTask,

        /// <summary>
        /// The pp thread try to get instance.
        /// </summary>
        PpThreadTryToGetInstance,

        /// <summary>
        /// The pp thread try to get executor of assembly.
        /// </summary>
        PpThreadTryToGetExecutorOfAssembly,

        /// <summary>
        /// The pp thread try to get executor of steps.
        /// </summary>
        PpThreadTryToGetExecutorOfSteps,

        /// <summary>
        /// The pp thread execute project.
        /// </summary>
        PpThreadExecuteProject,

        /// <summary>
        /// The pp thread execute code creator project.
        /// </summary>
        PpThreadExecuteCodeCreatorProject,

        /// <summary>
        /// The pp thread try to get proxy.
        /// </summary>
        PpThreadTryToGetProxy,

        /// <summary>
        /// The pp thread get new instance.
        /// </summary>
        PpThreadGetNewInstance,

        /// <summary>
        /// The pp thread stop instance.
        /// </summary>
        PpThreadStopInstance,

        /// <summary>
        /// The pp thread release instance.
        /// </summary>
        PpThreadReleaseInstance,

        /// <summary>
        /// The pp thread finish.
        /// </summary>
        PpThreadFinish,

        /// <summary>
        /// The pp thread last project.
        /// </summary>
        PpThreadLastProject,

        /// <summary>
        /// The pc manager main state.
        /// </summary>
        PcManagerMainState,
    }
}
