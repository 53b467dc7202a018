/*
 * Runs the wizard's per-product install sequence. It starts each selected product's actions on a
 * background thread, takes completion or error callbacks through the processor interface, and
 * picks the next wizard page. Callbacks from worker threads are marshalled onto the UI thread with
 * Invoke before any control is touched. Products move from selectedProducts into installedProducts
 * or failedProducts, and GetNextProductPage starts the first one still left until none remain. A
 * separate detection step runs a testing thread alongside a progress thread that fills a bar over
 * up to 300 seconds and stops the test when that time runs out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Global;
using InstInterface;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        #region Implementation of IProductInstallInstructionProcessor

        /// <summary>
        /// Acts on the first error of an installation only: AbortPending is set on the first call,
        /// so later calls return at once. The handler logs the error, shows a modal message and
        /// starts rollback of currentProduct on a new thread, so the rollback does not run on the
        /// UI thread.
        /// </summary>
        public void InstallProcessError(string errorMessage)
        {
            if (AbortPending)
            {
                return;
            }
            AbortPending = true;

            MethodInvoker handleError = () =>
                                            {
                                                Logger.Write(
                                                    Resources.STR_INSTALLATION_FAILED + errorMessage,
                                                    Logger.MessageStatus.Error);

                                                XtraMessageBox.Show(errorMessage, Resources.STR_WARNING,
                                                                    MessageBoxButtons.OK,
                                                                    MessageBoxIcon.Error);

                                                Logger.Write(Resources.STR_ABORTING_INSTALLATION);

                                                var threadRollback = new Thread(currentProduct.RollbackActions);
                                                threadRollback.Start();
                                            };

            // Invoke blocks the calling worker thread until the message box is dismissed and the
            // rollback thread has started.
            if (InvokeRequired)
            {
                Invoke(handleError);
                return;
            }

            handleError();
        }

        public void InstallProcessDone(bool isSuccess)
        {
            // When called from a worker thread, the method calls itself again on the UI thread and
            // returns, so every branch below runs on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => InstallProcessDone(isSuccess)));
                return;
            }

            if (isSuccess)
            {
                Logger.Write(Resources.STR_INSTALLATION_COMPLETED);

                filesOperationsControl.Progress = 100;
                isOperationRunning = false;

                // A successful run still counts as failed if the session was aborted in the
                // meantime, and the wizard moves straight on to the next product.
                if (InstallSession.Current.IsAborted)
                {
                    filesOperationsControl.OperationText = Resources.STR_ABORTING_INSTALLATION;

                    failedProducts.Add(currentProduct);

                    wizardControl.SelectedPage = GetNextProductPage();
                }
                else
                {
                    filesOperationsControl.OperationText = Resources.STR_INSTALLATION_COMPLETED;

                    installedProducts.Add(currentProduct);

                    // GetShortcutsPage falls through to GetNextProductPage when the product has no
                    // shortcuts, which can start the next install at once.
                    wizardControl.SelectedPage = GetShortcutsPage();
                }
            }
            else
            {
                // On failure the product is added to no list and the wizard jumps to the
                // completion page, so products still waiting are not attempted.
                isOperationRunning = false;

                Logger.Write(Resources.STR_INSTALLATION_COMPLETED_WITH_ERRORS, Logger.MessageStatus.Error);

                filesOperationsControl.Progress = 0;

                filesOperationsControl.OperationText = InstallSession.Current.IsAborted ? Resources.STR_ABORTING_INSTALLATION : Resources.STR_INSTALLATION_COMPLETED_WITH_ERRORS;

                wizardControl.SelectedPage = completionPage;
            }
        }

        #endregion

        #region Form Events

        /// <summary>
        /// Returns the shortcuts page after filling it for currentProduct, but only when that
        /// product has at least one shortcut.
        /// </summary>
        private DevExpress.XtraWizard.BaseWizardPage GetShortcutsPage()
        {
            Logger.Write("Get shortcuts page");

            if (currentProduct.ProductShortcuts.Count <= 0)
                return GetNextProductPage();

            shortcutsControl.InstalledProduct = currentProduct;
            shortcutsControl.Header = string.Format(Resources.STR_SHORTCUT_SECTION_HEADER, currentProduct.ProductDescription);
            shortcutsControl.ShowShortcuts();

            return shortcutsPage;
        }

        private DevExpress.XtraWizard.BaseWizardPage GetRunAfterPage()
        {
            Logger.Write("Get run after page");

            // A null run-after process means there is nothing to offer, so the flow moves to the
            // next product instead.
            if (currentProduct.GetRunAfterProcess() == null) return GetNextProductPage();

            runAfterControl.InstalledProduct = currentProduct;
            runAfterControl.ShowList();

            return runAfterPage;
        }

        /// <summary>
        /// Getting this page starts the install as a side effect. isOperationRunning is set before
        /// the thread starts, so a cancel confirmed during installation only flags an abort instead
        /// of jumping to the summary page.
        /// </summary>
        private WizardPage GetInstallPage()
        {
            Logger.Write("Get install page");

            isOperationRunning = true;
            InstallSession.Start(this);

            installProcess = new Thread(currentProduct.DoActions);
            installProcess.Start();

            return filesOperationsPage;
        }

        private static bool IsNewInstall(IProductInstallInstruction product)
        {
            // True only when the product replaces no existing product and is not being
            // uninstalled.
            return product.UpdatedProduct == null && product.Status != ProductInstructionStatusEnum.Uninstall;
        }

        private Thread GetTestingThread()
        {
            return testingThread;
        }

        private DevExpress.XtraWizard.BaseWizardPage GetNextProductPage()
        {
            // Set difference of the selection minus the installed, failed and skipped lists. For
            // example, selected A, B and C with A installed and B failed leaves C, which becomes
            // currentProduct.
            var productsLeft = new List<IProductInstallInstruction>(
                DotNet4Replacement.Linq.Except(
                    DotNet4Replacement.Linq.Except(
                        DotNet4Replacement.Linq.Except(selectedProducts, installedProducts),
                        failedProducts),
                    skippedProducts));

            if (productsLeft.Count > 0)
            {
                currentProduct = productsLeft[0];

                return GetInstallPage();
            }

            // With nothing left, the final report is refreshed before the completion page is
            // shown.
            finalReportControl.RefreshResult();

            return completionPage;
        }

        private void wizardControl_FinishClick(object sender, CancelEventArgs e)
        {
            // Closing is allowed here because Finish is only reachable on the completion page,
            // which the Closing handler lets through.
            Close();
        }

        private void InstallerWizardForm_Closing(object sender, CancelEventArgs e)
        {
            // Closing goes ahead only on the summary page or when loadFailed is set; otherwise it
            // is cancelled and the user is asked instead.
            if (wizardControl.SelectedPage == completionPage || loadFailed)
            {
                return;
            }

            // Cancelling the close keeps the form open while ConfirmCancel asks the user.
            e.Cancel = true;

            ConfirmCancel();
        }

        private void wizardControl_CancelClick(object sender, CancelEventArgs e)
        {
            ConfirmCancel();
        }

        void ConfirmCancel()
        {
            if (MessageBox.Show(Resources.STR_PROCESS_CANCEL_QUESTION, Resources.STR_INSTALLAITON_MENU, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Logger.Write("Cancel button clicked ...");

                // During a running install, Yes only sets IsAbortedByUser and leaves the install
                // thread running; otherwise the wizard goes to the completion page, from which
                // closing is permitted.
                if (isOperationRunning)
                {
                    Logger.Write("Immediate Exit form");

                    IsAbortedByUser = true;
                }
                else
                {
                    closeRequested = true;

                    wizardControl.SelectedPage = completionPage;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            Logger.Write("Form dispose start ...");

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // Detaches the OnCommand handler so the disposed form no longer receives installer
            // service commands; the detection thread is aborted only after base disposal.
            SupportLib.Services.InstallerService.OnCommand -= InstallerService_OnCommand;
            base.Dispose(disposing);

            AbortTestInstalledProductThread();
        }

        #endregion

        private void AbortTestInstalledProductThread()
        {
            // Aborts the detection thread only if one was ever created.
            if (GetTestingThread() != null)
            {
                GetTestingThread().Abort();
            }
        }

        private DevExpress.XtraWizard.BaseWizardPage TestInstalledPage()
        {
            Logger.Write("Start TestInstalledProduct");
            
            // Only shows the question on the detection page; detection itself starts in
            // TestInstalledProductWorkStarted.
            testInstalledSoftwareControl.IsShowQuestion = true;

            return testInstalledPage;
        }

        void TestInstalledProductDone(object sender, EventArgs e)
        {
            Logger.Write("Test is done");

            // After detection finishes, the flow goes to the next product, which may start its
            // install.
            wizardControl.SelectedPage = GetNextProductPage();
        }

        void TestInstalledProductWorkStarted(object sender, EventArgs e)
        {
            testInstalledSoftwareControl.IsShowQuestion = false;

            Logger.Write("Start detecting installed products");

            // The progress thread starts before the detection thread; it waits in NotStarted,
            // polling every 100 ms, until testingState changes.
            new Thread(TestProgressThread).Start();

            testingThread = new Thread(DoTestInstalledProductThread);

            testingThread.Start();
        }

        /// <summary>
        /// Runs on its own thread and reports progress from testingState. While Started, elapsed
        /// time maps linearly to 0–90 over 300 seconds: after 150 s, 90 × 150 / 300 = 45. Finished
        /// ramps from the current value to 100 in 21 steps of 50 ms, for example from 40, step 10
        /// gives 40 + 10 × 60 / 20 = 70.
        /// </summary>
        void TestProgressThread()
        {
            DateTime startTime = default(DateTime);
            int progress = 0;

            while (true)
            {
                switch (testingState)
                {
                    case TestingStateEnum.NotStarted:
                        Thread.Sleep(100);
                        break;

                    case TestingStateEnum.Started:
                        // default(DateTime) marks a start time not yet recorded, so the first
                        // Started tick only records the time and shows no progress.
                        if (startTime == default(DateTime))
                        {
                            startTime = DateTime.Now;
                            break;
                        }

                        TimeSpan elapsed = DateTime.Now - startTime;
                        progress = (int)(90d * Math.Min(elapsed.TotalSeconds, 300d) / 300d);

                        SetProgress(progress);

                        Thread.Sleep(100);

                        // Math.Min caps elapsed time at 300 s, so 90 is reached only at or after
                        // 300 seconds, which counts as a timeout.
                        if (progress == 90)
                        {
                            StopTimedOutTest();
                            return;
                        }
                        break;

                    case TestingStateEnum.Finished:
                        int startProgress = progress;

                        for (int step = 0; step <= 20; step++)
                        {
                            progress = startProgress + (int)(step * (100 - startProgress) / 20d);

                            SetProgress(progress);

                            Thread.Sleep(50);
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// Runs on the progress thread. It aborts the detection thread and kills the first process
        /// matching IsTargetProcess. Exceptions there are swallowed, so the result notifications
        /// below still go out.
        /// </summary>
        void StopTimedOutTest()
        {
            try
            {
                testingThread.Abort();

                List<Process> processes = DotNet4Replacement.Linq.ToList(Process.GetProcesses());

                Process process = processes.Find(IsTargetProcess);

                if (process != null)
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
            }

            // Results are sent twice: first with false and an empty message, then after a 2-second
            // pause with true and the timeout text.
            NotifyTestResults("TestInstalledProduct", false, "");

            testingState = TestingStateEnum.Finished;

            Thread.Sleep(2000);

            // The 300 here must match the 300-second cap in TestProgressThread for the message to
            // be accurate.
            NotifyTestResults("TestInstalledProduct", true, "Detection of installed products did not finish within " + 300 + " seconds");
        }
    }
}
