namespace InstInterface
{
    /// <summary>
    /// The host that runs an instruction's steps: it holds the chosen paths and receives progress,
    /// errors and the end of the run.
    /// </summary>
    public interface IProductInstallInstructionProcessor
    {
        string InstallPath { get; set; }
        string ChosenPath { get; set; }
        bool IsAbortedByUser { get; }

        void ReportProgress(string message, int percent, bool writeToLog);
        void InstallProcessError(string message);
        void InstallProcessDone(bool success);
    }
}
