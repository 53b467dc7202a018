/*
 * Runs a post-install test of the current product by starting an executable under its install path
 * with elevation and test arguments, and reports each step on the wizard's test page.
 * DoTestInstalledProductThread blocks on child processes and sleeps, so running it on the UI
 * thread would freeze the form; NotifyTestResults and SetProgress re-post themselves to the UI
 * thread with BeginInvoke. The first run happens with the per-user registry values for the
 * product's programs removed. Only when that run ends negative are the values added and the run
 * retried. The last NotifyTestResults call with isDone true moves the wizard to its next page.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Xml.Serialization;
using System.Threading;
using DevExpress.XtraEditors.DXErrorProvider;
using Microsoft.Win32;

using DevExpress.XtraEditors;
using DevExpress.XtraWizard;

using InstInterface;
using DotNet4Replacement;

namespace InstHost
{
    //=====================================================
    public partial class InstallerWizardForm : DevExpress.XtraEditors.XtraForm,
        IProductInstallInstructionProcessor
    {

        //====================================
        public void DoTestInstalledProductThread()
        {
            // testResult keeps the first run's code and exitCode the retry's; both are compared
            // with -100, the value RunInstallerElevatedProcess returns when the process could not
            // be started.
            string elevatedInstallerPath, testCommand;
            int testResult, exitCode;

            NotifyTestResults("Testing software...", false, "");
            testingState = TestingStateEnum.Started;

            string productName = currentProduct.ProductDescription.Name;
            // This path is the expanded install path, "SEPARATOR", the product name and
            // "INSTALLER_SUFFIX". AddProgramEntries and RemoveProgramEntries build the same string
            // as the base of their registry value names, so a change to the format must be made in
            // all three places.
            elevatedInstallerPath = String.Concat(Environment.ExpandEnvironmentVariables(currentProduct.InstallProductPath), "SEPARATOR", productName, "INSTALLER_SUFFIX");
            testCommand = String.Concat(Application.StartupPath, "TEST_ARGUMENTS");
            RemoveProgramEntries();

            NotifyTestResults("Running the installed software...", false, "");
            // Passing true hides the window, and the call blocks until the process exits.
            testResult = RunInstallerElevatedProcess(elevatedInstallerPath, testCommand, true);
            if (testResult == 0)
            {
                NotifyTestResults("Success", false, "");
                testingState = TestingStateEnum.Finished;
                // The pause keeps "Success" on screen before the isDone call changes page; both
                // calls are posted from this thread, so they reach the UI thread in order.
                System.Threading.Thread.Sleep(5000);
                NotifyTestResults("Success", true, "");
                return;
            }
            // Any positive exit code from the first run is a failed test and is not retried.
            if (testResult > 0)
            {
                NotifyTestResults("Failure", false, "");
                testingState = TestingStateEnum.Finished;
                System.Threading.Thread.Sleep(2000);
                NotifyTestResults("Failure", true, "the installed software did not pass the test");
                return;
            }

            // Reached only when the first run returned a negative code, either the -100 start
            // failure or a negative exit code from the process.
            NotifyTestResults("Running the installed software again...", false, "");
            AddProgramEntries();
            exitCode = RunInstallerElevatedProcess(elevatedInstallerPath, testCommand, true);

            // For example, a first run of -100 and a retry of 0 reports success and leaves the
            // entries added above in place.
            if (exitCode == 0)
            {
                NotifyTestResults("Success", false, "");
                testingState = TestingStateEnum.Finished;
                System.Threading.Thread.Sleep(5000);
                NotifyTestResults("Success", true, "");
            }
            else if (exitCode != -100)
            {
                // The retry started but did not return 0. If the first run could not be started,
                // the entries added for the retry are removed again and the start failure is
                // reported.
                if (testResult == -100)
                {
                    RemoveProgramEntries();
                    NotifyTestResults("Failure", false, "");
                    testingState = TestingStateEnum.Finished;
                    System.Threading.Thread.Sleep(2000);
                    NotifyTestResults("Failure", true, "the installed software could not be started");
                }
                else
                {
                    // The first run returned a negative code other than -100; the added entries
                    // stay and the test counts as failed.
                    NotifyTestResults("Failure", false, "");
                    testingState = TestingStateEnum.Finished;
                    System.Threading.Thread.Sleep(2000);
                    NotifyTestResults("Failure", true, "the installed software did not pass the test");
                }
            }
            else if (exitCode == -100)
            {
                // The retry could not be started either; the entries added before it are left in
                // place.
                NotifyTestResults("Failure", false, "");
                testingState = TestingStateEnum.Finished;
                System.Threading.Thread.Sleep(2000);
                NotifyTestResults("Failure", true, "the installed software could not be started");
            }
        }

        //=====================================
        void SetProgress(int progress)
        {
            // Off the UI thread the method posts a call to itself with the same value and returns,
            // so the clamp and assignment below run only on the UI thread.
            if(this.InvokeRequired)
            {
                MethodInvoker method = null;
                method = delegate() { SetProgress(progress); };
                BeginInvoke(method);
                return;
            }

            // Clamps into 0..100, e.g. 130 becomes 100 and -5 becomes 0.
            if (progress < 0) progress = 0;
            if (progress > 100) progress = 100;
            testInstalledSoftwareControl.Progress = progress;
        }

        //=====================================
        void NotifyTestResults(string newText, bool isDone = false, string errorText = "")
        {
            if (this.InvokeRequired)
            {
                MethodInvoker method = null;
                method = delegate() { NotifyTestResults(newText, isDone, errorText); };
                BeginInvoke(method);
                return;
            }
            
            // Every call updates the label and writes a log line, whether or not isDone is set.
            testInstalledSoftwareControl.OperationText = newText;
            Logger.Write(String.Concat("Testing software: ", newText));

            if (isDone)
            {
                // An empty errorText means success and goes to the page from GetRunAfterPage. Any other
                // text is logged, shown in a modal box, and leads to completionPage.
                if (errorText == "")
                {
                    wizardControl.SelectedPage = GetRunAfterPage();
                    return;
                }

                Logger.Write(String.Concat("Testing software error: ", errorText));
                MessageBox.Show(String.Format("Testing software: failure. {0}", errorText), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                
                wizardControl.SelectedPage = completionPage;
            }
        }

        //=============================
        static int RunInstallerElevatedProcess(string exePath, string arguments, bool isSilent = false)
        {
            // No timeout is applied, so the caller waits for as long as the child process runs.
            int result;
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo(exePath, arguments);

            if (isSilent == true)
            {
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            // The "runas" verb asks the shell to start the process elevated; this relies on
            // UseShellExecute, which is left at its default.
            startInfo.Verb = "runas";
            process.StartInfo = startInfo;
            try
            {
                process.Start();
                process.WaitForExit();
                result = process.ExitCode;
            }
            catch
            {
                // Any exception from Start or WaitForExit, such as a declined elevation prompt or
                // a missing file, is turned into -100.
                result = -100;
            }
            return result;
        }

        //=======================================
        void AddProgramEntries()
        {
            // The program names are the shared base path with one of three suffixes appended.
            string internalName, basePath, firstProgram, secondProgram, obsoleteProgram;

            internalName = currentProduct.ProductDescription.Name;
            basePath = String.Concat(Environment.ExpandEnvironmentVariables(currentProduct.InstallProductPath), "SEPARATOR", internalName, "INSTALLER_SUFFIX");
            firstProgram = String.Concat(basePath, "FIRST_PROGRAM_SUFFIX");
            secondProgram = String.Concat(basePath, "SECOND_PROGRAM_SUFFIX");
            obsoleteProgram = String.Concat(basePath, "OBSOLETE_PROGRAM_SUFFIX");

            // Every product other than PRODUCT_TYPE_A and PRODUCT_TYPE_B gets both programs
            // registered and the obsolete value removed. PRODUCT_TYPE_A gets no registry changes.
            if (internalName != "PRODUCT_TYPE_A" && internalName != "PRODUCT_TYPE_B")
            {
                Logger.Write("Registering the product programs.");
                AddProgramEntry(firstProgram);
                AddProgramEntry(secondProgram);
                RemoveProgramEntry(obsoleteProgram);
            }

            if (internalName == "PRODUCT_TYPE_B")
            {
                Logger.Write("Registering the product program.");
                AddProgramEntry(firstProgram);
            }
        }

        //=======================================
        void RemoveProgramEntries()
        {
            // This mirrors AddProgramEntries for the same products, but it does not touch the
            // obsolete value.
            string internalName, basePath, firstProgram, secondProgram;

            internalName = currentProduct.ProductDescription.Name;
            basePath = String.Concat(Environment.ExpandEnvironmentVariables(currentProduct.InstallProductPath), "SEPARATOR", internalName, "INSTALLER_SUFFIX");
            firstProgram = String.Concat(basePath, "FIRST_PROGRAM_SUFFIX");
            secondProgram = String.Concat(basePath, "SECOND_PROGRAM_SUFFIX");

            if (internalName != "PRODUCT_TYPE_A" && internalName != "PRODUCT_TYPE_B")
            {
                Logger.Write("Unregistering the product programs.");
                RemoveProgramEntry(firstProgram);
                RemoveProgramEntry(secondProgram);
            }

            if (internalName == "PRODUCT_TYPE_B")
            {
                Logger.Write("Unregistering the product program.");
                RemoveProgramEntry(firstProgram);
            }
        }

        //=======================================
        void AddProgramEntry(string programPath)
        {
            // A null or empty path is skipped without a log line.
            if (String.IsNullOrEmpty(programPath))
                return;

            try
            {
                // On an OS version below 6.1.7600 the method returns before writing anything or
                // logging.
                Version minVersion = new Version(6, 1, 7600);
                bool isSupported = Environment.OSVersion.Version.CompareTo(minVersion) >= 0;
                if (!isSupported)
                    return;

                // RemoveProgramEntry applies the same replacement, so the value names written here
                // match the ones it looks up.
                programPath = programPath.Replace("OLD_SEPARATOR", "SEPARATOR");
                // CreateSubKey opens the key for writing, or creates it. The value name is the
                // program path and the data is a fixed string; an existing value of the same name
                // is overwritten.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("REGISTRY_KEY_PATH"))
                {
                    if (key != null)
                        key.SetValue(programPath, "REGISTRY_VALUE");
                }
                Logger.Write(String.Concat("Registry entry ", programPath, " added."));
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failed registration never stops the
                // test.
                Logger.Write("Failed to add registry entry: " + ex, Logger.MessageStatus.Error);
            }
        }

        //=======================================
        void RemoveProgramEntry(string programPath)
        {
            if (String.IsNullOrEmpty(programPath))
                return;

            try
            {
                Version minVersion = new Version(6, 1, 7600);
                bool isSupported = Environment.OSVersion.Version.CompareTo(minVersion) >= 0;
                if (!isSupported)
                    return;

                programPath = programPath.Replace("OLD_SEPARATOR", "SEPARATOR");
                string status = "removed";
                // Opened writable so that DeleteValue can succeed; OpenSubKey returns null when
                // the key does not exist.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("REGISTRY_KEY_PATH", true))
                {
                    if (key != null)
                    {
                        string[] valueNames = key.GetValueNames();
                        // The name is checked first because DeleteValue throws for a missing
                        // value; a missing name is logged as "not found" instead.
                        if (DotNet4Replacement.Linq.Contains<string>(valueNames, programPath))
                            key.DeleteValue(programPath);
                        else
                            status = "not found";
                    }
                }
                Logger.Write(String.Concat("Registry entry ", programPath, ": ", status));
            }
            catch (Exception ex)
            {
                // As in AddProgramEntry, the failure is only logged and the test goes on.
                Logger.Write("Failed to remove registry entry: " + ex, Logger.MessageStatus.Error);
            }
        }
    }
}
