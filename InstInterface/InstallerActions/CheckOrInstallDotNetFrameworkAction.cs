/*
 * Makes sure a required .NET Framework version is present before installation goes on.
 * GetAllDotNetVersions reads install flags under a registry key in the local machine hive and
 * returns a label for each version whose flag is 1. Do compares VersionDotNet against those
 * labels. Only when the version is absent does it write the embedded setup resource to a scratch
 * folder under the temp path, run it with Parameters and check its exit code against SuccessCodes.
 * Undo does nothing, so a framework installed here stays installed if later steps are rolled back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using InstInterface;
using InstResources;
using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
    public class CheckOrInstallDotNetFrameworkAction : InstallerAction
    {
        private string resourceName;
        /// <summary>
        /// Key passed to ResourcesProvider.GetResource, and also the file name the setup is written
        /// under inside the scratch folder.
        /// </summary>
        public string ResourceName
        {
            get { return resourceName; }
            set { resourceName = value; }
        }

        private string versionDotNet;
        /// <summary>
        /// Must equal one of the labels GetAllDotNetVersions adds, since List.Contains uses
        /// ordinary case-sensitive string equality; otherwise Do never finds it and runs setup
        /// every time.
        /// </summary>
        public string VersionDotNet
        {
            get { return versionDotNet; }
            set { versionDotNet = value; }
        }

        private string parameters;
        public string Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        /// <summary>
        /// A null or empty list accepts any exit code. Otherwise, with codes {0, 5}, exit code 5
        /// passes and exit code 7 fails the step.
        /// </summary>
        public List<int> SuccessCodes;

        public override string Name
        {
            get { return HiddenStrings.Get(758); }
        }

        /// <summary>
        /// Each probe opens a subkey, casts its install value to int and adds a label when the
        /// value is 1; the label is not always the subkey name. Any exception stops the remaining
        /// probes, such as a missing value that fails the cast. The exception is logged and the
        /// labels found so far are returned, so the list may be partial or empty but never null.
        /// </summary>
        public List<string> GetAllDotNetVersions()
        {
            List<string> versions = new List<string>();
            try
            {
                RegistryKey baseKey;
                baseKey = Registry.LocalMachine.OpenSubKey(HiddenStrings.Get(874));
                // With no base key the list stays empty, so Do treats every version as missing.
                if (baseKey != null)
                {
                    RegistryKey versionKey;
                    versionKey = baseKey.OpenSubKey(HiddenStrings.Get(962));
                    if (versionKey != null)
                    {
                        int install20;
                        install20 = (int)versionKey.GetValue(HiddenStrings.Get(986));
                        if (install20 == 1)
                        {
                            versions.Add(HiddenStrings.Get(1004));
                        }
                    }
                    versionKey = baseKey.OpenSubKey(HiddenStrings.Get(1016));
                    if (versionKey != null)
                    {
                        int install30;
                        install30 = (int)versionKey.GetValue(HiddenStrings.Get(986));
                        if (install30 == 1)
                        {
                            versions.Add(HiddenStrings.Get(1016));
                        }
                    }
                    versionKey = baseKey.OpenSubKey(HiddenStrings.Get(1028));
                    if (versionKey != null)
                    {
                        int install35;
                        install35 = (int)versionKey.GetValue(HiddenStrings.Get(986));
                        if (install35 == 1)
                        {
                            versions.Add(HiddenStrings.Get(1028));
                        }
                    }
                    versionKey = baseKey.OpenSubKey(HiddenStrings.Get(1040));
                    if (versionKey != null)
                    {
                        int install40Client;
                        install40Client = (int)versionKey.GetValue(HiddenStrings.Get(986));
                        if (install40Client == 1)
                        {
                            versions.Add(HiddenStrings.Get(1062));
                        }
                    }
                    versionKey = baseKey.OpenSubKey(HiddenStrings.Get(1088));
                    if (versionKey != null)
                    {
                        int install40Full;
                        install40Full = (int)versionKey.GetValue(HiddenStrings.Get(986));
                        if (install40Full == 1)
                        {
                            versions.Add(HiddenStrings.Get(1106));
                        }
                    }
                    // Reads the same subkey as the previous probe, but adds this label only when
                    // the version string starts with the given prefix and the flag is 1. A missing
                    // version value makes StartsWith throw, which the catch below absorbs.
                    versionKey = baseKey.OpenSubKey(HiddenStrings.Get(1088));
                    if (versionKey != null)
                    {
                        string fullVersion;
                        fullVersion = (string)versionKey.GetValue(HiddenStrings.Get(1128));
                        int install45;
                        install45 = (int)versionKey.GetValue(HiddenStrings.Get(986));
                        if (fullVersion.StartsWith(HiddenStrings.Get(1146)) && install45 == 1)
                        {
                            versions.Add(HiddenStrings.Get(1156));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(HiddenStrings.Get(1168) + ex, Logger.MessageStatus.Error);
            }
            return versions;
        }

        public override bool Do()
        {
            string tempDirectory;
            Processor.ReportProgress(HiddenStrings.Get(758), StartPercent, true);
            // The scratch folder is created if missing. The finally block deletes it recursively,
            // with everything in it, whether setup succeeds or fails.
            tempDirectory = String.Format(HiddenStrings.Get(1232), Path.GetTempPath());
            if (!Directory.Exists(tempDirectory))
            {
                Directory.CreateDirectory(tempDirectory);
            }
            try
            {
                List<string> installedVersions;
                installedVersions = GetAllDotNetVersions();
                // When the version is already installed, nothing is extracted or run and Do just
                // reports completion.
                if (!installedVersions.Contains(VersionDotNet))
                {
                    byte[] resourceData;
                    resourceData = InstResources.ResourcesProvider.GetResource(ResourceName);
                    string setupPath;
                    setupPath = String.Format(HiddenStrings.Get(1282), tempDirectory, ResourceName);
                    File.WriteAllBytes(setupPath, resourceData);
                    ProcessStartInfo startInfo;
                    startInfo = new ProcessStartInfo();
                    startInfo.FileName = setupPath;
                    startInfo.Arguments = Parameters;
                    Process setupProcess;
                    setupProcess = new Process();
                    setupProcess.StartInfo = startInfo;
                    setupProcess.Start();
                    // Blocks until setup exits, because ExitCode can only be read after the
                    // process has ended.
                    setupProcess.WaitForExit();
                    int exitCode;
                    exitCode = setupProcess.ExitCode;
                    if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(exitCode))
                    {
                        throw new Exception(HiddenStrings.Get(1308));
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches both I/O or process failures and a rejected exit code. It logs the
                // error, reports it to the Processor and returns false without reporting the end
                // progress.
                Logger.Write(HiddenStrings.Get(442) + Name + HiddenStrings.Get(480) + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError(HiddenStrings.Get(1402) + ex.Message);
                return false;
            }
            finally
            {
                if (Directory.Exists(tempDirectory))
                {
                    Directory.Delete(tempDirectory, true);
                }
            }
            // Reached when the version was already present or setup returned an accepted code.
            Processor.ReportProgress(HiddenStrings.Get(1544), EndPercent, true);
            return true;
        }

        /// <summary>
        /// Intentionally empty: an installed framework is never removed.
        /// </summary>
        public override void Undo()
        {
        }
    }
}
