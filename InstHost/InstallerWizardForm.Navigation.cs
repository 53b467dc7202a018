/*
 * Drives the installer wizard's page flow by rewriting the target page in the page-changing event,
 * branching on whether the app runs in install or uninstall mode. Navigation depends on the
 * previous page and direction, and selectedProducts is refreshed from the product list's selection
 * at several points. The helper methods pick the next page and make the first selected product the
 * current one. ReportProgress moves progress updates onto the UI thread before touching the
 * files-operations control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using InstInterface;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using InstInterface.Requirements;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraEditors;
using InstResources;
using DevExpress.XtraWizard;

namespace InstHost
{
    public partial class InstallerWizardForm : DevExpress.XtraEditors.XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// The checks run in sequence and several of them assign e.Page, so a later block sees the
        /// page chosen by an earlier one. For example, going forward from the terms page may set
        /// e.Page to requirementsPage, which then triggers the requirements block below. Changing
        /// the order of these blocks changes which pages are reached.
        /// </summary>
        private void hostingWizard_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            string path = null;
            Exception error = null;

            Logger.Write("Page changing to " + ((Control)e.Page).Text);
            // This runs before the closeRequested check, so the final report is refreshed even
            // while the wizard is closing.
            if (e.Page == completionPage)
            {
                Logger.Write("Completion page reached");
                finalReportControl.RefreshResult();
            }

            // When a close is pending, no redirection, validation or setup below takes place.
            if (closeRequested)
                return;

            if (!AppSettings.Instance.Uninstall)
            {
                if (e.Page == productListPage)
                {
                    // The selection callback is reassigned on each entry. Uninstall mode assigns
                    // ValidateProductSelection instead.
                    productListControl.ProductSelectChanged = OnProductsSelectionChanged;
                    productListControl.RefreshList();
                }

                if (e.Page == termsPage)
                {
                    // Only the first selected product is examined here, and indexing throws if
                    // nothing is selected.
                    IProductInstallInstruction instr = productListControl.ProductsSelected[0];

                    // The prompt appears in two cases: a plain install where no update has been
                    // chosen but the list reports updates, or an instruction already marked
                    // Update. The default button is No, so the update is attached only on an
                    // explicit Yes.
                    if ((instr.Status == ProductInstructionStatusEnum.Install
                        && instr.UpdatedProduct == null
                        && productListControl.HasUpdates)
                        || instr.Status == ProductInstructionStatusEnum.Update)
                    {
                        if (MessageBox.Show("There is an update available for product " + productListControl.SelectedProductName, "Really download?", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            instr.UpdatedProduct = productListControl.SelectedUpdate;
                        }
                    }
                    // Next is enabled or disabled based on the agreement state at the moment the
                    // page is entered.
                    e.Page.AllowNext = termsOfServicesControl.IsAgree;
                }

                // Going forward from the terms page, the requirements page comes first if any
                // selected product has requirements. If not, the path page is shown when any
                // product is a new install. Otherwise setup starts directly with a fresh copy of
                // the selection.
                if (e.PrevPage == termsPage && e.Direction == Direction.Forward)
                {
                    if (checkProductsRequirements())
                        e.Page = requirementsPage;
                    else if (hasNewInstalls())
                        e.Page = choosePathPage;
                    else
                    {
                        selectedProducts.Clear();
                        selectedProducts.AddRange(productListControl.ProductsSelected);
                        e.Page = setupOrComplete();
                    }
                }

                if (e.Page == requirementsPage && e.PrevPage == termsPage)
                {
                    // Requirements are rebuilt only when recheckRequirements is set or
                    // Utils.Compare reports that the selection differs from the stored snapshot.
                    // Returning with an unchanged selection keeps the earlier result.
                    if (recheckRequirements || !Utils.Compare(selectedProducts, productListControl.ProductsSelected))
                    {
                        selectedProducts.Clear();
                        selectedProducts.AddRange(productListControl.ProductsSelected);

                        // Both buttons stay locked here. The Defined callback is assigned before
                        // Define() so that ProcessPageSequence is in place when definition
                        // completes.
                        requirementsPage.AllowBack = false;
                        requirementsPage.AllowNext = false;
                        requirementsControl.Soft = selectedProducts;
                        Logger.Write("Requirements list updated");

                        requirementsControl.Defined = ProcessPageSequence;
                        requirementsControl.Define();
                    }
                }

                // Back from the requirements page always returns to the terms page.
                if (e.PrevPage == requirementsPage)
                {
                    if (e.Direction == Direction.Forward)
                        e.Page = hasNewInstalls() ? choosePathPage : setupOrComplete();
                    else
                        e.Page = termsPage;
                }

                if (e.Page == choosePathPage && e.PrevPage == termsPage)
                {
                    selectedProducts.Clear();
                    selectedProducts.AddRange(productListControl.ProductsSelected);
                }

                // Back from the path page skips the requirements page and returns straight to the
                // terms page.
                if (e.PrevPage == choosePathPage && e.Direction == Direction.Backward)
                    e.Page = termsPage;

                if (e.PrevPage == choosePathPage && e.Direction == Direction.Forward)
                {
                    path = choosePathControl.UserSelectedInstallPath;
                    Regex invalidChars = new Regex("[<>\"|?*]");
                    bool pathValid = false;

                    // Only rooted paths pass, with at least three characters and ':' second, as in
                    // "C:\x", or the root separator first where there are no drive letters. UNC
                    // paths and relative paths are rejected before any disk access.
                    if (path.Length >= 3 && (path[1] == ':' || path[0] == Path.VolumeSeparatorChar) && !invalidChars.IsMatch(path))
                    {
                        try
                        {
                            // For an existing folder, write access is tested by creating a file
                            // with a random numeric suffix, writing one line, and deleting it. An
                            // exception from any of these steps marks the path invalid.
                            if (!Directory.Exists(path))
                                Directory.CreateDirectory(path);
                            else
                            {
                                string filename = path + "report" + new Random().Next(0, 999999);
                                using (StreamWriter sw = new StreamWriter(filename))
                                    sw.WriteLine("Please, take some seconds to send this file to the developer. It help us to improve our products.");

                                Thread.Sleep(100);
                                File.Delete(filename);
                            }

                            pathValid = true;
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                            pathValid = false;
                        }
                    }

                    // An invalid path cancels the move, so the user stays on the path page. The
                    // message detail is empty when the path failed the format check and no
                    // exception was raised.
                    if (pathValid)
                    {
                        Logger.Write("Install path: " + choosePathControl.UserSelectedInstallPath);
                        e.Page = setupOrComplete();
                    }
                    else
                    {
                        e.Cancel = true;
                        XtraMessageBox.Show("Cannot use the selected folder: " + (error != null ? error.Message : ""), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }

                // The license from the support control is added to the current product before its
                // install page is chosen.
                if (e.PrevPage == supportPage && e.Direction == Direction.Forward)
                {
                    currentProduct.Licenses.Add(supportControl.ProductLicense);
                    e.Page = GetInstallPage();
                }

                if (e.PrevPage == runAfterPage && e.Direction == Direction.Forward)
                {
                    runAfterControl.RunSelected();
                    e.Page = GetNextProductPage();
                }

                // Only the exact string "True" in createLogOnUninstall sends the flow to the test
                // page. Any other value, including a different case, goes to the run-after page.
                if (e.PrevPage == shortcutsPage && e.Direction == Direction.Forward)
                {
                    Logger.Write("Creating shortcuts");
                    shortcutsControl.CreateSelectedShortcuts();
                    e.Page = currentProduct.GetCustomParam("createLogOnUninstall") == "True" ? TestInstalledPage() : GetRunAfterPage();
                }
            }
            else
            {
                // A snapshot of the selection is taken on entry, so selectedProducts reflects what
                // was selected when the list was refreshed.
                if (e.Page == productListPage)
                {
                    productListControl.ProductSelectChanged = ValidateProductSelection;
                    productListControl.RefreshList();

                    selectedProducts.Clear();
                    selectedProducts.AddRange(productListControl.ProductsSelected);
                }

                if (e.PrevPage == productListPage && e.Direction == Direction.Forward)
                    e.Page = uninstalOrComplete();

                if (e.PrevPage == uninstallDetailsPage)
                {
                    // The choices on the details page go to every selected product before its
                    // uninstall starts.
                    foreach (IProductInstallInstruction product in productListControl.ProductsSelected)
                    {
                        SetDeleteFromProgramFiles(product, GetUninstallProgramFiles(uninstallDetailsControl));
                        SetDeleteFromAppData(product, GetUninstallAppData(uninstallDetailsControl));
                    }
                    // The details are applied before this line in both directions, even when the
                    // user goes back to the list.
                    e.Page = e.Direction == Direction.Forward ? setupOrComplete() : productListPage;
                }
            }
        }

        /// <summary>
        /// Collects the requirements of all selected products and reports whether the combined list
        /// has at least one entry.
        /// </summary>
        private bool checkProductsRequirements()
        {
            List<ProductRequirement> requirements = new List<ProductRequirement>();

            foreach (IProductInstallInstruction instr in productListControl.ProductsSelected)
                requirements.AddRange(instr.GetRequirements());

            return requirements.Count > 0;
        }

        private bool hasNewInstalls()
        {
            // Returns true when at least one selected product satisfies IsNewInstall.
            return productListControl.ProductsSelected.FindAll(IsNewInstall).Count > 0;
        }

        /// <summary>
        /// Always returns the uninstall details page. Both buttons on the files-operations page are
        /// locked beforehand.
        /// </summary>
        private WizardPage uninstalOrComplete()
        {
            filesOperationsPage.AllowBack = filesOperationsPage.AllowNext = false;

            return uninstallDetailsPage;
        }

        private WizardPage setupOrComplete()
        {
            // The first selected product becomes the current instruction. Both paths are the
            // folder chosen on the path page, and this throws when the selection is empty.
            currentProduct = productListControl.ProductsSelected[0];

            InstallPath = choosePathControl.UserSelectedInstallPath;

            ChosenPath = choosePathControl.UserSelectedInstallPath;

            return defaultConfigPage();
        }

        /// <summary>
        /// Clears AbortPending before each product's configuration starts. In uninstall mode the
        /// flow goes straight to the install page. In install mode, Service products go through the
        /// support page first and all other product types skip it.
        /// </summary>
        private WizardPage defaultConfigPage()
        {
            AbortPending = false;

            if (AppSettings.Instance.Uninstall)
            {
                Logger.Write(string.Format("Product version: {0}", currentProduct.ProductDescription.Version));
                return GetInstallPage();
            }

            Logger.Write("On welcome form, selected " + currentProduct.ProductDescription.Name);

            if (currentProduct.ProductDescription.ProductType == ProductTypeEnum.Service)
                return configureSupportPage();

            return GetInstallPage();
        }

        private WizardPage configureSupportPage()
        {
            Logger.Write("changed refresh");

            if (currentProduct.GetCustomParam("ProductSettings") == "True")
                Logger.Write("Changed refresh");

            // The settings flag is true only when the ProductSettings custom parameter equals
            // exactly "True".
            supportControl.Init(currentProduct, currentProduct.GetCustomParam("ProductSettings") == "True");

            // Both buttons start locked. The license callback UpdateLicensePage is registered on
            // the support control just below.
            supportPage.AllowBack = false;
            supportPage.AllowNext = false;

            // ProductDescription is concatenated directly, so the header shows its string
            // conversion.
            supportControl.HeaderText = "File operations... " + currentProduct.ProductDescription;
            supportControl.LicenseReceived = UpdateLicensePage;

            return supportPage;
        }

        public void ReportProgress(string operationName, int progressState, bool writeToLog = true)
        {

            MethodInvoker mi = null;

            // Called from a worker thread, the method re-invokes itself synchronously on the UI
            // thread. Because mi is then non-null, the outer call skips the block below, so the
            // text is set and the message logged only once, by the UI-thread call.
            if (this.InvokeRequired)
            {
                mi = delegate
                {
                    ReportProgress(operationName, progressState, writeToLog);
                };

                this.Invoke(mi);
            }
            else
                filesOperationsControl.Progress = progressState;
            // This branch runs only on the UI thread, after Progress has been set in the else
            // branch above.
            if (mi == null)
            {
                filesOperationsControl.OperationText = operationName;
                if (writeToLog)
                {
                    object[] messageParts = new object[4];
                    messageParts[0] = "Operation '";
                    messageParts[1] = progressState;
                    messageParts[2] = "', completed status: ";
                    messageParts[3] = operationName;
                    Logger.Write(string.Concat(messageParts));
                }
            }
        }
    }
}
