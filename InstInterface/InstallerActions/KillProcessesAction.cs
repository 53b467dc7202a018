/*
 * Kills each running process whose main executable path contains the resolved WorkingDirectory
 * path. Progress is reported first. Errors for a single process are swallowed, and the loop moves
 * on. Only a failure outside the per-process handling is logged and reported, and Do then returns
 * false. Undo does nothing.
 */
using System;
using System.Management;
using System.IO;
using System.Diagnostics;
using InstInterface.Observers;

namespace InstInterface.InstallerActions
{
    public class KillProcessesAction: InstallerAction
    {
        public override string Name
        {
            get
            {
                return "Preparing to install product...";
            }
        }

        public string WorkingDirectory { get; set; }

        public override bool Do()
        {
            try
            {
                Processor.ReportProgress("Preparing to install product...", StartPercent, true);
                var processes = Process.GetProcesses();
                foreach (var process in processes)
                {
                    // Reading MainModule can throw for processes that cannot be accessed or have
                    // already exited; the empty catch skips such a process.
                    try
                    {
                        // GetFullPath resolves a relative WorkingDirectory against the current
                        // directory, and Contains is a case-sensitive substring test.
                        if (process.MainModule.FileName.Contains(Path.GetFullPath(WorkingDirectory)))
                        {
                            Logger.Write("Killing process: " + process.ProcessName);

                            process.Kill();
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("FATAL: " + this.Name + "- " + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Killing process failed: " + ex.Message);
                return false;
            }

            return true;
        }
        public override void Undo()
        {

        }

        public KillProcessesAction()
        {
        }
    }
}
