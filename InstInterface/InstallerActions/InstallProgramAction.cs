/*
 * Extracts a named embedded resource into a temporary subfolder, runs it with the configured
 * arguments, waits for it to exit and checks its exit code. Errors are logged and reported through
 * Processor, and Do returns false. Once the try block is entered, the finally block deletes the
 * folder whether the run succeeded or not. Progress is reported at StartPercent, and at EndPercent
 * only on success. Undo does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using InstInterface.Observers;

namespace InstInterface.InstallerActions
{
    public class InstallProgramAction : InstallerAction
    {
        public string ResourceName { get; set; }
        public string Parameters { get; set; }
        public override string Name
        {
            get
            {
                return "Installing Files...";
            }
        }

        /// <summary>
        /// A null or empty list accepts any exit code; otherwise the exit code must be one of the
        /// listed values.
        /// </summary>
        public List<int> SuccessCodes;

        public override bool Do()
        {
            Processor.ReportProgress("Installing Files...", StartPercent, true);
            // Path.GetTempPath already ends with a separator, so the folder name is appended
            // directly.
            string tempFolder = (Path.GetTempPath() + "toxic3//");

            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);

            try
            {
                var bytes = InstResources.ResourcesProvider.GetResource(ResourceName);
                var fileName = string.Format("{0}\\{1}", tempFolder, ResourceName);
                File.WriteAllBytes(fileName, bytes);

                var startInfo = new ProcessStartInfo();
                startInfo.FileName = fileName;
                startInfo.Arguments = Parameters;
                var process = new Process();
                process.StartInfo = startInfo;
                process.Start();
                // Blocks until the program finishes, which ExitCode needs before it can be read.
                process.WaitForExit();
                int exitCode = process.ExitCode;

                if (SuccessCodes != null && SuccessCodes.Count > 0)
                {
                    // With SuccessCodes {0, 3010}, an exit code of 1603 throws here, and the catch
                    // turns that into a false result.
                    if (!SuccessCodes.Contains(exitCode))
                        throw new Exception("Product installation failed");
                }
            }
            catch (Exception ex)
            {
                Logger.Write("FATAL: " + this.Name + "- " + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Product Installation failed: " + ex.Message);
                return false;
            }
            finally
            {
                // Deletes the folder and the extracted file recursively; a deletion error is only
                // logged, so it does not change the returned result.
                try
                {
                    if (Directory.Exists(tempFolder))
                        Directory.Delete(tempFolder, true);
                }
                catch (Exception ex)
                {
                    Logger.Write("Error occored while cleaning the remaining product install file, folder name: "
                        + tempFolder + "- " + ex, Logger.MessageStatus.Error);
                }
            }

            // Reached only when no exception escaped the try block.
            Processor.ReportProgress("Product Installed Successfully", EndPercent, true);
            return true;
        }
        public override void Undo()
        {

        }

        public InstallProgramAction()
        {
        }
    }
}
