namespace InstHost
{
    using System;
    using System.Resources;
    using System.Windows.Forms;

    using DevExpress.XtraEditors;
    using DevExpress.XtraWizard;

    using SupportLib.SaleOperations;

    using InstInterface;

    using InstResources;

    /// <summary>
    /// The installer wizard form.
    /// </summary>
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// The testing state enum.
        /// </summary>
        public enum TestingStateEnum
        {
            /// <summary>
            /// The not started.
            /// </summary>
            NotStarted, 
  
            /// <summary>
            /// The started.
            /// </summary>
            Started, 
  
            /// <summary>
            /// The finished.
            /// </summary>
            Finished
        }

        /// <summary>
        /// Writes info about operation to interface and/or log.
        /// </summary>
        /// <param name="operationName">
        /// The operation Name.
        /// </param>
        /// <param name="progressState">
        /// The progress State.
        /// </param>
        /// <param name="writeToLog">
        /// The write To Log.
        /// </param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateMainOperation(string operationName, int progressState, bool writeToLog)
        {
            this.filesOperationsControl.Progress = progressState;
            this.filesOperationsControl.OperationText = operationName;
            if (writeToLog)
            {
                // The percentage is written before the text, so a call with progress 40 and
                // "Copying files" logs "[40%] Copying files".
                Logger.Write("[" + progressState + "%] " + operationName);
            }
        }

        /// <summary>
        /// Selects the wizard page that follows the given index.
        /// </summary>
        /// <param name="index">
        /// The index of the current page.
        /// </param>
        private void ShowPageAfter(int index)
        {
            // No bounds check is made here, so calling this for the last page asks the wizard for
            // an index one past the end.
            this.wizardControl.SelectedPageIndex = index + 1;
        }

        /// <summary>
        /// Shows the result of the install or uninstall operation and moves to the next page.
        /// </summary>
        /// <param name="isSuccess">
        /// Whether the operation succeeded.
        /// </param>
        private void CompleteProductOperation(bool isSuccess)
        {
            if (isSuccess)
            {
                Logger.Write("Operation completed successfully.");
                this.filesOperationsControl.Progress = 100;
                // The running flag is cleared on both branches before the page changes, so
                // handlers of the new page already see the operation as finished.
                this.isOperationRunning = false;
                if (AppSettings.Instance.Uninstall)
                {
                    this.filesOperationsControl.OperationText = "Uninstallation completed.";
                    // The current product is recorded only on success; a failed product never
                    // enters either list.
                    this.removedProducts.Add(this.currentProduct);
                    // After an uninstall the wizard goes straight to the finish page, while an
                    // install may continue to another install page.
                    this.wizardControl.SelectedPage = this.GetNextProductPage();
                }
                else
                {
                    this.filesOperationsControl.OperationText = "Installation completed.";
                    this.installedProducts.Add(this.currentProduct);
                    this.wizardControl.SelectedPage = this.GetShortcutsPage();
                }
            }
            else
            {
                this.isOperationRunning = false;
                Logger.Write("Operation failed.", Logger.MessageStatus.Error);
                // Progress is reset to zero on failure so the label does not show a partly filled
                // bar next to the failure text.
                this.filesOperationsControl.Progress = 0;
                this.filesOperationsControl.OperationText = AppSettings.Instance.Uninstall ? "Uninstallation failed." : "Installation failed.";
                this.wizardControl.SelectedPage = this.completionPage;
            }
        }

        /// <summary>
        /// Shows the progress of testing the installed software.
        /// </summary>
        /// <param name="progress">
        /// The progress in percent.
        /// </param>
        private void ShowTestingProgress(int progress)
        {
            // Out-of-range values are clamped, so -5 shows as 0 and 130 shows as 100.
            if (progress < 0)
            {
                progress = 0;
            }

            if (progress > 100)
            {
                progress = 100;
            }

            this.testInstalledSoftwareControl.Progress = progress;
        }

        /// <summary>
        /// Shows the state of testing the installed software.
        /// </summary>
        /// <param name="text">
        /// The operation text.
        /// </param>
        /// <param name="isDone">
        /// Whether testing is finished.
        /// </param>
        /// <param name="errorText">
        /// The error text, empty when testing succeeded.
        /// </param>
        private void ShowTestingState(string text, bool isDone, string errorText)
        {
            this.testInstalledSoftwareControl.OperationText = text;
            // Every state text is logged, including intermediate ones that do not end testing.
            Logger.Write("Testing: " + text);
            if (isDone)
            {
                // Only an exactly empty string counts as success; a null error text takes the
                // failure branch.
                if (errorText == "")
                {
                    this.wizardControl.SelectedPage = this.GetNextProductPage();
                }
                else
                {
                    Logger.Write("Testing failed: " + errorText);
                    string message = string.Format("Testing of the installed software failed:\n{0}", errorText);
                    // The message box is modal, so the move to the error page happens only after
                    // the user closes it.
                    XtraMessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    this.wizardControl.SelectedPage = this.completionPage;
                }
            }
        }
    }
}
