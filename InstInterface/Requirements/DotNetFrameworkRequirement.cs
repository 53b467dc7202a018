/*
 * Checks whether a required framework version is present by reading flag values from registry
 * subkeys. If the wanted version label is missing, it extracts an embedded installer resource to a
 * temporary folder, runs it with the configured arguments, and maps its exit code onto the
 * requirement's availability, warning, break and reboot flags. GetAllDotNetVersions builds the
 * list of labels that Define compares against VersionDotNet. The temporary folder is removed in a
 * finally block, so cleanup runs on success, on failure and on early return alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using InstResources;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using Logger = InstInterface.Logger;


namespace InstInterface.Requirements
{
    /// <summary>
    /// Требования для определенной версии .NET Framework
    /// </summary>
    public class DotNetFrameworkRequirement : ProductRequirement
    {

        /// <summary>
        /// Exit codes counted as a successful install; when null or empty, any exit code is
        /// accepted.
        /// </summary>
        public List<int> SuccessCodes;

        /// <summary>
        /// Exit codes that call for a restart. They are checked after SuccessCodes, so when
        /// SuccessCodes is non-empty a reboot code must also appear there or the run fails first.
        /// </summary>
        public List<int> RebootCodes;
        private string m_ResourceName;
        private string m_VersionDotNet;
        private string m_Parameters;

        public string ResourceName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_ResourceName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_ResourceName = value;
            }
        }

        public string VersionDotNet
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_VersionDotNet;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_VersionDotNet = value;
            }
        }

        public string Parameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_Parameters;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_Parameters = value;
            }
        }

        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Fixed display name used in the log lines Define writes.
                return HiddenStrings.Get(15242);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAllDotNetVersions()
        {
            // Labels are appended in scan order; a subkey that is absent or whose flag is not 1
            // adds nothing.
            List<string> result = new List<string>();

            #region .Net Frameowrk
            try
            {
                // Every probe below hangs off this one base key; if it is missing the result stays
                // empty.
                RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(HiddenStrings.Get(874));
                if (baseKey != null)
                {
                    RegistryKey key = baseKey.OpenSubKey(HiddenStrings.Get(962));
                    if (key != null)
                    {
                        // The cast unboxes the stored value as int, so a missing value or one of
                        // another registry type throws, and the catch below returns only the
                        // labels gathered before that point.
                        int release = (int) key.GetValue(HiddenStrings.Get(986));
                        if (release == 1)
                        {
                            // The label added here is a separate string from the subkey name
                            // opened above, while some later probes add the subkey name itself;
                            // Define matches VersionDotNet against these labels, so both kinds
                            // must stay in step with configured versions.
                            result.Add(HiddenStrings.Get(1004));
                        }
                    }
                    key = baseKey.OpenSubKey(HiddenStrings.Get(1016));
                    if (key != null)
                    {
                        int release = (int) key.GetValue(HiddenStrings.Get(986));
                        if (release == 1)
                        {
                            result.Add(HiddenStrings.Get(1016));
                        }
                    }
                    key = baseKey.OpenSubKey(HiddenStrings.Get(1028));
                    if (key != null)
                    {
                        int release = (int) key.GetValue(HiddenStrings.Get(986));
                        if (release == 1)
                        {
                            result.Add(HiddenStrings.Get(1028));
                        }
                    }
                    key = baseKey.OpenSubKey(HiddenStrings.Get(1040));
                    if (key != null)
                    {
                        int release = (int) key.GetValue(HiddenStrings.Get(986));
                        if (release == 1)
                        {
                            result.Add(HiddenStrings.Get(1062));
                        }
                    }
                    key = baseKey.OpenSubKey(HiddenStrings.Get(1088));
                    if (key != null)
                    {
                        int release = (int) key.GetValue(HiddenStrings.Get(986));
                        if (release == 1)
                        {
                            result.Add(HiddenStrings.Get(1106));
                        }
                    }

                    key = baseKey.OpenSubKey(HiddenStrings.Get(1088));
                    if (key != null)
                    {
                        // This probe opens the same subkey as the previous one and also requires
                        // its version string to start with a given prefix before adding a further
                        // label.
                        var fullVersion = (string)key.GetValue(HiddenStrings.Get(1128));

                        int release = (int)key.GetValue(HiddenStrings.Get(986));
                        // A missing version value leaves fullVersion null and StartsWith throws. That
                        // ends the whole scan through the catch below.
                        if (fullVersion.StartsWith(HiddenStrings.Get(1146)) && release == 1)
                        {
                            result.Add(HiddenStrings.Get(1156));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so callers always get a list, possibly partial
                // or empty.
                Logger.Write(
                    HiddenStrings.Get(1168) + ex, Logger.MessageStatus.Error);
            }
            #endregion
            
            return result;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Define()
        {
            // When no extra software may be added, the requirement is reported as met without
            // checking or installing anything.
            if (this.NoAddSoftware)
            {
                this.isAvailable = true;
                this.isWarning = false;
                this.BreakProccess = false;
                Logger.Write(HiddenStrings.Get(15170) + this.Name + HiddenStrings.Get(15352));
                return;
            }

            // The folder name comes from a fixed format over the temp path, so each call uses the
            // same folder, and the finally block deletes it recursively with everything inside.
            string tmpFolder = string.Format(HiddenStrings.Get(1232), Path.GetTempPath());
            try
            {
                try
                {
                    if (!Directory.Exists(tmpFolder))
                    {
                        Directory.CreateDirectory(tmpFolder);
                    }

                    List<string> dotNetVersions = this.GetAllDotNetVersions();
                    // List.Contains does an exact, case-sensitive match against the labels from
                    // GetAllDotNetVersions.
                    if (!dotNetVersions.Contains(this.VersionDotNet))
                    {
                        byte[] resBytes = ResourcesProvider.GetResource(this.ResourceName);
                        string tempFileName = string.Format(HiddenStrings.Get(1282),
                                tmpFolder,
                                this.ResourceName);
                        // Overwrites any file of the same name left in the folder.
                        File.WriteAllBytes(tempFileName, resBytes);

                        Process process = new Process()
                        {
                            StartInfo =
                                new ProcessStartInfo
                                        {
                                            FileName = tempFileName,
                                            Arguments = this.Parameters
                                        }
                        };
                        process.Start();
                        // Blocks until the installer exits, with no timeout.
                        process.WaitForExit();
                        int exitCode = process.ExitCode;

                        // Example: with SuccessCodes {0, 5}, exit code 7 fails here and stops the
                        // process, while exit code 5 passes on to the reboot check.
                        if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(exitCode))
                        {
                            this.isAvailable = false;
                            this.isWarning = true;
                            this.WarningText = HiddenStrings.Get(1308);
                            this.BreakProccess = true;
                            return;
                        }

                        // Reset first so that a null RebootCodes, or a code not in it, leaves no
                        // reboot request; with RebootCodes {5}, exit code 5 marks the requirement
                        // unavailable with a warning and stops the process.
                        this.NeedReboot = false;
                        if (this.RebootCodes != null)
                            this.NeedReboot = this.RebootCodes.Contains(exitCode);
                        if (this.NeedReboot)
                        {
                            this.isAvailable = false;
                            this.isWarning = true;
                            this.WarningText = HiddenStrings.Get(15450);
                            this.BreakProccess = true;
                        }
                        else
                        {
                            this.isAvailable = true;
                            this.isWarning = false;
                            this.BreakProccess = false;
                        }
                    }
                    else
                    {
                        // Only isAvailable is set here; isWarning and BreakProccess keep whatever
                        // values they held before.
                        this.isAvailable = true;
                        Logger.Write(string.Concat(HiddenStrings.Get(15170),
                                this.Name,
                                HiddenStrings.Get(480), this.isAvailable));
                    }
                }
                catch (Exception ex)
                {
                    // A failure anywhere in the check or install is logged as a warning and leaves
                    // the flags as they were when it occurred, so isAvailable may keep its earlier
                    // value.
                    Logger.Write(string.Concat(HiddenStrings.Get(15170), this.Name,
                            HiddenStrings.Get(480), ex), Logger.MessageStatus.Warning);
                }
            }
            finally
            {
                try
                {
                    if (Directory.Exists(tmpFolder))
                    {
                        // Runs even after the early return for a bad exit code; a failed delete is
                        // logged and swallowed so it cannot replace the requirement's outcome.
                        Directory.Delete(tmpFolder, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(
                        string.Concat(HiddenStrings.Get(4474), tmpFolder,
                            HiddenStrings.Get(480), ex), Logger.MessageStatus.Error);
                }
            }
        }
    }
}
