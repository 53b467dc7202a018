namespace Global.SettingsManager.Enums
{
    /// <summary>
    /// The components.
    /// </summary>
    public enum Components
    {
        /// <summary>
        /// The zenvalor poster.
        /// </summary>
        ZenvalorPoster,

        /// <summary>
        /// The proxy checker.
        /// </summary>
        ProxyChecker,

        /// <summary>
        /// The project maker.
        /// </summary>
        ProjectMaker,

        /// <summary>
        /// The instance.
        /// </summary>
        Instance,

        /// <summary>
        /// The code creator.
        /// </summary>
        CodeCreator,

        /// <summary>
        /// The BotStudio.
        /// </summary>
        BotStudio,

        /// <summary>
        /// The Twitter automation.
        /// </summary>
        TwitterAutomation,

        /// <summary>
        /// The gallano trainer.
        /// </summary>
        GallaNoTrainer,

        /// <summary>
        /// Global GallaNo
        /// </summary>
        GallaNo
    }
}
