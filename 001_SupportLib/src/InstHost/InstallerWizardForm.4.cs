using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstGlobal;
using InstInterface;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        #region Implementation of IProductInstallInstructionProcessor


        /// <summary>
        /// Called from the install worker; re-enters itself on the UI thread so page changes and
        /// progress updates touch controls only from the thread that owns them.
        /// </summary>
        public void InstallProcessDone(bool isSuccess)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => InstallProcessDone(isSuccess)));
                return;
            }

            if (isSuccess)
            {
                Logger.Write(Resources.STR_INSTALLATION_COMPLETED);

                UP2uCXAThl.Progress = 100;
                // Cleared on both outcomes so a later cancel takes the page-switch path in
                // ConfirmCancel instead of only setting IsAbortedByUser.
                Kkeu2d9o10 = false;

                // A product that completes after an abort request is recorded in the second list,
                // not the first, and its shortcuts page is skipped.
                if (InstallSession.Current.IsAborted)
                {
                    UP2uCXAThl.StatusText = Resources.STR_ABORTING_INSTALLATION;

                    s5RuBhGIF4.Add(o9HubkxmHw);

                    rg0ur7Nh7d.SelectedPage = GetNextProductPage();
                }
                else
                {
                    UP2uCXAThl.StatusText = Resources.STR_INSTALLATION_COMPLETED;

                    AW9uH5gJhT.Add(o9HubkxmHw);

                    rg0ur7Nh7d.SelectedPage = GetShortcutsPage();
                }
            }
            else
            {
                Kkeu2d9o10 = false;

                Logger.Write(Resources.STR_INSTALLATION_COMPLETED_WITH_ERRORS, Logger.MessageStatus.Error);

                UP2uCXAThl.Progress = 0;

                UP2uCXAThl.StatusText = InstallSession.Current.IsAborted ? Resources.STR_ABORTING_INSTALLATION : Resources.STR_INSTALLATION_COMPLETED_WITH_ERRORS;

                rg0ur7Nh7d.SelectedPage = QREuaHSmEm;
            }
        }

        #endregion

        #region Form Events

        private DevExpress.XtraWizard.BaseWizardPage GetShortcutsPage()
        {
            Logger.Write("Get shortcuts page");

            if (o9HubkxmHw.ProductShortcuts.Count <= 0)
                return GetNextProductPage();

            akFuqCDVCY.SelectedProduct = o9HubkxmHw;
            akFuqCDVCY.Header = string.Format(Resources.STR_SHORTCUT_SECTION_HEADER, o9HubkxmHw.ProductDescription);
            akFuqCDVCY.ShowShortcuts();

            return ktgu5j3fvh;
        }

        private DevExpress.XtraWizard.BaseWizardPage GetRunAfterPage()
        {
            Logger.Write("Get run after page");

            if (o9HubkxmHw.RunAfter == null) return GetNextProductPage();

            GBoVDSClYT.Initialize(o9HubkxmHw);
            GBoVDSClYT.ShowRunAfter();

            return fpCVPd1ySe;
        }

        private DevExpress.XtraWizard.BaseWizardPage GetNextProductPage()
        {
            // Remaining products are the full list minus the three other lists, in original order;
            // a product in any of them is never offered again.
            var productsLeft = new List<IProductInstallInstruction>(
                DotNet4Replacement.Linq.Except(
                    DotNet4Replacement.Linq.Except(
                        DotNet4Replacement.Linq.Except(k8su93wwEJ, AW9uH5gJhT),
                        s5RuBhGIF4),
                    u9vuncb9St));

            if (productsLeft.Count > 0)
            {
                o9HubkxmHw = productsLeft[0];

                return hbnxCLe4TP();
            }

            // Runs only when nothing is left, so the summary page is filled just before it is
            // shown.
            o6fu0oNdSn.InitializeProducts();

            return QREuaHSmEm;
        }

        private void wizardControl_FinishClick(object sender, CancelEventArgs e)
        {
            Close();
        }

        private void InstallerWizardForm_Closing(object sender, CancelEventArgs e)
        {
            // Closing goes ahead only on the summary page or when VRHuQFFy46 is set; otherwise it
            // is cancelled and the user is asked instead.
            if (rg0ur7Nh7d.SelectedPage == QREuaHSmEm || VRHuQFFy46)
            {
                return;
            }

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

                // While an install is running the form stays on its page and only IsAbortedByUser
                // is set; otherwise it jumps straight to the summary page.
                if (Kkeu2d9o10)
                {
                    Logger.Write("Immediate Exit form");

                    IsAbortedByUser = true;
                }
                else
                {
                    BqnulkhUmf = true;

                    rg0ur7Nh7d.SelectedPage = QREuaHSmEm;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            Logger.Write("Form dispose start ...");

            if (disposing)
            {
                if (HX4uNLaJJl != null)
                {
                    HX4uNLaJJl.Dispose();
                }
            }

            base.Dispose(disposing);

            // Runs after base.Dispose, so the detection thread is stopped even after the controls
            // are gone.
            AbortTestInstalledProductThread();
        }

        #endregion

        private void AbortTestInstalledProductThread()
        {
            if (FU1uFTBRGJ() != null)
            {
                FU1uFTBRGJ().Abort();
            }
        }

        private DevExpress.XtraWizard.BaseWizardPage TestInstalledPage()
        {
            Logger.Write("Start TestInstalledProduct");
            
            MSIVurSWOI.IsShowQuestion = true;

            return KZXVxBZBT2;
        }

        void TestInstalledProductDone(object sender, EventArgs e)
        {
            Logger.Write("Test is done");

            rg0ur7Nh7d.SelectedPage = GetNextProductPage();
        }

        void TestInstalledProductWorkStarted(object sender, EventArgs e)
        {
            MSIVurSWOI.IsShowQuestion = false;

            Logger.Write("Start detecting installed products");

            // The progress thread starts before the detection thread; it waits in NotStarted,
            // polling every 100 ms, until z2ZuO2EUyb changes.
            new Thread(TestProgressThread).Start();

            QF4u19n3Ah = new Thread(DoTestInstalledProductThread);

            QF4u19n3Ah.Start();
        }

        void TestProgressThread()
        {
            DateTime startTime = default(DateTime);
            int progress = 0;

            while (true)
            {
                switch (z2ZuO2EUyb)
                {
                    case TestingStateEnum.NotStarted:
                        Thread.Sleep(100);
                        break;

                    case TestingStateEnum.Started:
                        // The first pass in Started only records the start time, so timing counts
                        // from when Started is first seen.
                        if (startTime == default(DateTime))
                        {
                            startTime = DateTime.Now;
                            break;
                        }

                        TimeSpan elapsed = DateTime.Now - startTime;
                        // Progress climbs linearly to 90 over 300 seconds and is capped there; for
                        // example, after 150 s it is 90 * 150 / 300 = 45.
                        progress = (int)(90d * Math.Min(elapsed.TotalSeconds, 300d) / 300d);

                        HcjuVPEJGQ(progress);

                        Thread.Sleep(100);

                        // Reaching 90 means the 300-second limit has passed, so the test is
                        // stopped and this thread exits without the final ramp.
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
                            // Spreads the rest up to 100 over 21 steps 50 ms apart; for example,
                            // from 45 the steps go 45, 47, 50 and so on up to 100.
                            progress = startProgress + (int)(step * (100 - startProgress) / 20d);

                            HcjuVPEJGQ(progress);

                            Thread.Sleep(50);
                        }
                        return;
                }
            }
        }

        void StopTimedOutTest()
        {
            // Errors from aborting the thread or killing the process are swallowed so that the
            // state change and result reporting below still run.
            try
            {
                QF4u19n3Ah.Abort();

                List<Process> processes = DotNet4Replacement.Linq.ToList(Process.GetProcesses());

                Process process = processes.Find(aucu3QIF64);

                if (process != null)
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
            }

            oYbu6dLkHy("TestInstalledProduct", false, "");

            // Set after the first report so the progress state moves to Finished.
            z2ZuO2EUyb = TestingStateEnum.Finished;

            // Pauses 2 s between the two reports.
            Thread.Sleep(2000);

            oYbu6dLkHy("TestInstalledProduct", true, "Detection of installed products did not finish within " + 300 + " seconds");
        }
    }
}
