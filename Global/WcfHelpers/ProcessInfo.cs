namespace Global.WcfHelpers
{
    /// <summary>
    /// Describes how to start a worker process and how many attempts to make; WcfKeeper later uses
    /// Pid or Name to find the running process.
    /// </summary>
    public class ProcessInfo
    {
        public System.Diagnostics.ProcessStartInfo ProcessStartInfo { get; set; }

        /// <summary>
        /// Number of attempts at Process.Start inside a single start round.
        /// </summary>
        public int StartProcessCount { get; set; }

        /// <summary>
        /// Number of whole start-and-connect rounds; a value of 0 or less means
        /// RunAndConnectService makes no attempt.
        /// </summary>
        public int RestartProcessCount { get; set; }

        public System.Diagnostics.ProcessPriorityClass Priority { get; set; }

        public string Name { get; set; }
        public int Pid { get; set; }

        /// <summary>
        /// Искать процесс по имени, опасная опция: поиск
        /// по имени может найти другой процесс, если их несколько на компьютере
        /// </summary>
        public bool SearchByName { get; set; }

        public bool RestartProcess { get; set; }

        public ProcessInfo()
        {
            // By default a dead service causes its process to be restarted, not only reconnected.
            RestartProcess = true;
        }
    }
}
