/*
 * Runs the install phase of the installer wizard. Background install code reports progress, errors
 * and completion through the processor interface, and each call is moved onto the UI thread before
 * it touches any control. When an instruction finishes, it goes into the completed or failed list.
 * GetNextInstructionPage takes both lists, plus the skipped list, out of the pending list to
 * choose what comes next. Cancelling and closing share one confirmation prompt. Post-install
 * testing uses a worker thread and a monitor thread, which communicate only through the
 * testingState field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using DotNet4Replacement;
using InstInterface;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        #region IProductInstallInstructionProcessor Members

        /// <summary>
        /// When called from a background thread, this method re-enters itself on the UI thread
        /// through Invoke. The caller blocks until the controls have been updated.
        /// </summary>
        public void ReportProgress(string operationName, int progressState, bool writeToLog = true)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ReportProgress(operationName, progressState, writeToLog)));
                return;
            }

            filesOperationsControl.Progress = progressState;
            filesOperationsControl.OperationText = operationName;

            if (writeToLog)
            {
                Logger.Write(Resources.msgProgress + @" [" + progressState + @"]: " + operationName);
            }
        }

        public void InstallProcessError(string errorMessage)
        {
            // Only the first error is handled. AbortPending is set on the calling thread before
            // the UI work, so errors that arrive while the message box is open return here at
            // once.
            if (AbortPending)
            {
                return;
            }
            AbortPending = true;

            MethodInvoker handleError = () =>
                                            {
                                                Logger.Write(
                                                    Resources.msgProductInstallationFailed + errorMessage,
                                                    Logger.MessageStatus.Error);

                                                XtraMessageBox.Show(errorMessage, Resources.strWarning,
                                                                    MessageBoxButtons.OK,
                                                                    MessageBoxIcon.Error);

                                                Logger.Write(Resources.msgProductInstallationAborting);

                                                // Rollback starts only after the user dismisses the
                                                // message box. It runs on its own thread so that
                                                // RollbackActions does not block the UI thread.
                                                var threadRollback = new Thread(currentInstruction.RollbackActions);
                                                threadRollback.Start();
                                            };

            if (InvokeRequired)
            {
                // Invoke blocks the reporting thread until the user closes the error dialog and
                // the rollback thread has been started.
                Invoke(handleError);
                return;
            }

            handleError();
        }

        public void InstallProcessDone(bool isSuccess)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => InstallProcessDone(isSuccess)));
                return;
            }

            // Clearing isInstalling here changes ConfirmAbort: it now jumps to the completion page
            // instead of flagging IsAbortedByUser. If the context was aborted despite a successful
            // result, the instruction counts as failed and its shortcuts page is skipped.
            if (isSuccess)
            {
                Logger.Write(Resources.msgProductInstallationSuccess);
                filesOperationsControl.Progress = 100;
                isInstalling = false;
                if (InstallContext.Current.IsAborted)
                {
                    filesOperationsControl.OperationText = Resources.msgOperationInstallationAborted;
                    failedInstructions.Add(currentInstruction);
                    wizardControl.SelectedPage = GetNextInstructionPage();
                }
                else
                {
                    filesOperationsControl.OperationText = Resources.msgOperationInstallationCompleted;
                    completedInstructions.Add(currentInstruction);
                    wizardControl.SelectedPage = GetShortcutsPage();
                }
            }
            else
            {
                // On failure the wizard goes straight to the completion page, even if other
                // instructions are still pending. The report is refreshed first so that it
                // includes this failure.
                isInstalling = false;
                Logger.Write(Resources.msgProductInstallationFailIgnored, Logger.MessageStatus.Error);
                filesOperationsControl.Progress = 0;
                filesOperationsControl.OperationText = InstallContext.Current.IsAborted
                                                           ? Resources.msgOperationInstallationAbortedOnFailure
                                                           : Resources.msgOperationInstallationFailed;
                failedInstructions.Add(currentInstruction);
                finalReportControl.UpdateReport();
                wizardControl.SelectedPage = completionPage;
            }
        }

        #endregion

        /// <summary>
        /// The shortcuts page appears only when the current instruction defines at least one
        /// shortcut. Otherwise the wizard moves on to the next instruction.
        /// </summary>
        private BaseWizardPage GetShortcutsPage()
        {
            Logger.Write(Resources.msgProductShortcutsCheck);
            if (currentInstruction.ProductShortcuts.Count <= 0)
            {
                return GetNextInstructionPage();
            }

            shortcutsControl.PrepareProduct(currentInstruction);
            shortcutsControl.Header = Resources.strCompleteProductNameH + currentInstruction.ProductDescription;
            shortcutsControl.ShowShortcuts();
            return shortcutsWizardPage;
        }

        /// <summary>
        /// The run-after page appears only when the instruction supplies a customization control.
        /// Otherwise the wizard moves on to the next instruction.
        /// </summary>
        private BaseWizardPage GetRunAfterPage()
        {
            Logger.Write(Resources.msgProductRunAfterCheck);
            if (currentInstruction.ProductCustomizationControl == null)
            {
                return GetNextInstructionPage();
            }

            runAfterControl.PrepareProduct(currentInstruction);
            runAfterControl.ShowRunAfter();
            return runAfterPage;
        }

        private BaseWizardPage GetNextInstructionPage()
        {
            // The remaining instructions are pending minus completed, failed and skipped. For
            // example, pending {A,B,C} with completed {A} and failed {B} leaves only C.
            List<IProductInstallInstruction> nextInstructions = new List<IProductInstallInstruction>(
                Linq.Except(
                    Linq.Except(
                        Linq.Except(pendingInstructions, completedInstructions),
                        failedInstructions),
                    skippedInstructions));

            if (nextInstructions.Count <= 0) // Is that all products installed?
            {
                // Show Final Installation Result page
                finalReportControl.UpdateReport();
                return completionPage;
            }

            // This assignment is a side effect that later handlers depend on. Shortcuts,
            // run-after, error rollback and completion all work on currentInstruction.
            currentInstruction = nextInstructions[0];
            return GetInstallPage();
        }

        private void HandleCancelClick(object sender, CancelEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closing goes through without a prompt on the completion page or once closeConfirmed is
        /// set. Otherwise the close is cancelled. ConfirmAbort never closes the form itself, so the
        /// user must close again after it has run.
        /// </summary>
        private void HandleWizardClosing(object sender, CancelEventArgs e)
        {
            if (wizardControl.SelectedPage == completionPage)
            {
                return;
            }

            if (closeConfirmed)
            {
                return;
            }

            e.Cancel = true;
            ConfirmAbort();
        }

        private void HandleCancelConfirm(object sender, CancelEventArgs e)
        {
            ConfirmAbort();
        }

        /// <summary>
        /// A "No" answer leaves everything unchanged.
        /// </summary>
        private void ConfirmAbort()
        {
            if (XtraMessageBox.Show(Resources.msgMainWindowAbortPrompt, Resources.msgConfirmation, MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) !=
                DialogResult.Yes)
            {
                return;
            }

            Logger.Write(Resources.msgMainWindowAbortStart);
            // While an install is running, the wizard only sets a flag and stays on the current
            // page. It leaves the page only when InstallProcessDone or the error path runs.
            if (isInstalling)
            {
                Logger.Write(Resources.msgMainWindowAbortInstalling);
                IsAbortedByUser = true;
                return;
            }

            // When nothing is installing, the wizard records the cancellation and jumps to the
            // completion page. Closing the form from that page then skips the prompt.
            cancelRequested = true;
            wizardControl.SelectedPage = completionPage;
        }

        protected override void Dispose(bool disposing)
        {
            Logger.Write(@"Installer Windows Form Closed");
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            // This runs after base disposal. It aborts the testing worker whenever
            // GetTestingThread returns one.
            ReleaseTestingResources();
        }

        private void ReleaseTestingResources()
        {
            if (GetTestingThread() != null)
            {
                GetTestingThread().Abort();
            }
        }

        #region Nested type: TestingStateEnum

        /// <summary>
        /// These are the values of testingState, which RunTestingMonitor polls from its own thread.
        /// The monitor also sets Finished itself when the test times out.
        /// </summary>
        private enum TestingStateEnum
        {
            NotStarted,
            Started,
            Finished
        }
        #endregion

        #region Testing

        private BaseWizardPage GetTestInstalledPage()
        {
            Logger.Write(Resources.msgProductTestingConfirmCheck);
            testInstalledSoftwareControl.SetEnabled(true);
            return testInstalledPage;
        }

        private void ShowNextInstructionPage(object sender, EventArgs e)
        {
            Logger.Write(Resources.msgProductTestingComplete);
            wizardControl.SelectedPage = GetNextInstructionPage();
        }

        private void StartTestingOnPageShow(object sender, EventArgs e)
        {
            // The question is hidden while the test runs.
            testInstalledSoftwareControl.IsShowQuestion = false;
            Logger.Write(Resources.msgProductTestingStarted);

            // The monitor starts first and polls every 100 ms until the state leaves NotStarted.
            new Thread(RunTestingMonitor).Start();
            testingThread = new Thread(DoTestInstalledProductThread);
            testingThread.Start();
        }

        /// <summary>
        /// Shows estimated progress, because the test reports no real progress. When the state
        /// becomes Finished, the bar is animated to 100. If the state stays Started for 300
        /// seconds, the test is treated as timed out.
        /// </summary>
        private void RunTestingMonitor()
        {
            var startTime = default(DateTime);
            int iExpectedProgress = 0;
            for (;;)
            {
                TestingStateEnum state = testingState;
                if (state == TestingStateEnum.NotStarted) // At beginning wait until testing starts
                {
                    Thread.Sleep(100);
                    continue;
                }

                if (state == TestingStateEnum.Finished)
                {
                    // The bar moves from its current value to 100 in 21 steps, 50 ms apart. For
                    // example, starting at 45, step 10 gives 45 + (int)(10*55/20.0) = 72.
                    int startProgress = iExpectedProgress;
                    for (int i = 0; i <= 20; ++i)
                    {
                        iExpectedProgress = startProgress + (int) (i*(100 - startProgress)/20.0);
                        SetTestingProgress(iExpectedProgress);
                        Thread.Sleep(50);
                    }
                    return;
                }

                if (state != TestingStateEnum.Started)
                    continue;

                // The first pass in the Started state only records the start time. Progress begins
                // on the next pass.
                if (startTime == default(DateTime))
                {
                    startTime = DateTime.Now;
                    continue;
                }

                TimeSpan elapsed = DateTime.Now - startTime;
                // Progress rises linearly from 0 to 90 over 300 seconds. For example, 150 seconds
                // elapsed gives (int)(90*150/300) = 45. The value reaches 90 only when the cap is
                // hit, and that ends the loop.
                iExpectedProgress = (int) (90.0*Math.Min(elapsed.TotalSeconds, 300.0)/300.0);
                SetTestingProgress(iExpectedProgress);
                Thread.Sleep(100);

                if (iExpectedProgress == 90)
                    break;
            }

            // On timeout, the worker is aborted and any process named NetSupport is killed. Any
            // exception from these steps is ignored.
            try
            {
                testingThread.Abort();
                List<Process> processes = Linq.ToList(Process.GetProcesses());
                Process process = processes.Find(p => p.ProcessName == @"NetSupport");
                if (process != null)
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
            }

            // After the state is set to Finished, the status is updated twice, 2 seconds apart.
            // The second call carries the 300-second timeout message.
            UpdateTestingStatus(Resources.msgCheckingProduct, false, "");
            testingState = TestingStateEnum.Finished;
            Thread.Sleep(2000);
            UpdateTestingStatus(Resources.msgCheckingProduct, true,
                                @"Program waits for testing result for " + 300 + @"s but timeout");
        }

        #endregion
    }
}
