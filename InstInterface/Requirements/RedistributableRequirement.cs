/*
 * Checks a redistributable prerequisite by running its installer. The bytes for ResourceName are
 * written to a Redistributable folder under the temp path, launched with Parameters, and waited
 * on. The exit code, checked against SuccessCodes when any are given, sets the inherited
 * isAvailable, isWarning and BreakProccess flags, and on a bad code also a warning text and link.
 * The temp folder is deleted afterwards on every path.
 */
using InstResources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace InstInterface.Requirements
{
    public class RedistributableRequirement : ProductRequirement
    {
        public string ResourceName { get; set; }
        public string Parameters { get; set; }
        public string Version { get; set; }
        public string Link { get; set; }
        /// <summary>
        /// Exit codes that count as success. When null or empty, any exit code from a normal run is
        /// accepted.
        /// </summary>
        public List<int> SuccessCodes;

        public override string Name
        {
            get { return string.Format("Установка {0}", Version); }
        }

        public override void Define()
        {
            int exitCode = 0;
            string tempPath = null;
            
            // When NoAddSoftware is set, nothing is extracted or run and the requirement is
            // reported as met.
            if (NoAddSoftware)
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write(Name + ": пропущено");
                return;
            }

            // GetTempPath ends with a separator, so concatenation gives a subfolder. The same
            // folder is reused and then wholly deleted by every call.
            tempPath = string.Format(@"{0}Redistributable\", Path.GetTempPath());

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            exitCode = 0;

            try
            {
                // Extracting resources
                byte[] setupBytes = ResourcesProvider.GetResource(ResourceName);
                string setupPath = string.Format(@"{0}{1}", tempPath, ResourceName);
                File.WriteAllBytes(setupPath, setupBytes);

                var startInfo = new ProcessStartInfo
                {
                    FileName = setupPath,
                    Arguments = Parameters
                };

                var process = new Process
                {
                    StartInfo = startInfo
                };

                // Running redistributable
                process.Start();
                process.WaitForExit();
                exitCode = process.ExitCode;

                // With SuccessCodes {0, 3010}, an exit code of 3010 passes, while 1 marks the
                // requirement unavailable with a warning and breaks the process.
                if (SuccessCodes != null && SuccessCodes.Count > 0)
                {
                    // Checking returned code of redistributable
                    if (!SuccessCodes.Contains(exitCode))
                    {
                        // It's a warning
                        isAvailable = false;
                        isWarning = true;
                        BreakProccess = true;
                        WarningText = string.Format("Выполнить установку {0}?", Version);
                        ExternalLink = Link;
                        return;
                    }
                }

                // It's ok
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
            }
            catch (Exception ex)
            {
                // Only BreakProccess is set here, so isAvailable and isWarning keep their earlier
                // values.
                BreakProccess = true;
                Logger.Write(this.Name + ": " + ex, Logger.MessageStatus.Warning);
            }
            finally
            {
                // Also runs after the warning return, so the final flags and exit code are always
                // logged. The code stays 0 if the run never finished.
                Logger.Write(Name + ": " + string.Format("{0} {1} {2} ({3})", isAvailable, isWarning, BreakProccess, exitCode));

                try
                {
                    if (Directory.Exists(tempPath))
                    {
                        // Cleanup failures are logged, not rethrown, so they never mask the
                        // result.
                        Directory.Delete(tempPath, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(string.Concat("Произошла ошибка при чистке временной директории:", tempPath, ": ", ex), Logger.MessageStatus.Error);
                }
            }
        }
    }
}
