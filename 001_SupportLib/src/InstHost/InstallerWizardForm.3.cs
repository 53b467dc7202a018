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
        /// Routes wizard navigation by rewriting e.Page, so the page actually shown can differ from
        /// the one requested. Each block below tests PrevPage and Direction, and a later block can
        /// override an earlier one's e.Page.
        /// </summary>
        private void hostingWizard_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            string path = null;
            Exception error = null;

            Logger.Write("Page changing to " + ((Control)e.Page).Text);
            if (e.Page == QREuaHSmEm)
            {
                Logger.Write("Completion page reached");
                o6fu0oNdSn.ShowReport();
            }

            // The completion-page report above still runs when this flag is set; only the routing
            // below is skipped.
            if (BqnulkhUmf)
                return;

            if (!AppSettings.Instance.UseLimits)
            {
                if (e.Page == c4tuLx8Sns)
                {
                    hH8uUVITZd.ProductSelectChanged = djduIATaj4;
                    hH8uUVITZd.RefreshProducts();
                }

                if (e.Page == ErcVycOb3h)
                {
                    // Only the first selected product is checked for updates, and this throws if
                    // none is selected.
                    IProductInstallInstruction instr = hH8uUVITZd.ProductsSelected[0];

                    if ((instr.Status == ProductInstructionStatusEnum.Install
                        && instr.UpdatedProduct == null
                        && hH8uUVITZd.HasUpdates)
                        || instr.UpdateAvailable)
                    {
                        if (MessageBox.Show("There is an update available for product " + hH8uUVITZd.SelectedProductName, "Really download?", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            instr.UpdatedProduct = hH8uUVITZd.SelectedUpdate;
                        }
                    }
                    // Next on this page stays disabled until the agreement control reports
                    // acceptance, and it is re-evaluated on each entry.
                    e.Page.AllowNext = T9sVvDPjGp.IsAgree;
                }

                // Leaving this page forward goes to the requirements page when any selected
                // product has requirements. It goes next to the path page when the FindAll filter
                // matches a product, and otherwise goes straight to setup.
                if (e.PrevPage == ErcVycOb3h && e.Direction == Direction.Forward)
                {
                    if (checkProductsRequirements())
                        e.Page = EcuuEWyskO;
                    else if (emptyCreated())
                        e.Page = x1PuRo1QEK;
                    else
                    {
                        k8su93wwEJ.Clear();
                        k8su93wwEJ.AddRange(hH8uUVITZd.ProductsSelected);
                        e.Page = setupOrComplete();
                    }
                }

                if (e.Page == EcuuEWyskO && e.PrevPage == ErcVycOb3h)
                {
                    // Requirements are checked again only when the flag is set or the selection
                    // changed since the last check. Back and Next stay locked until that check
                    // ends.
                    if (EKpuosjZup || !Utils.Compare(k8su93wwEJ, hH8uUVITZd.ProductsSelected))
                    {
                        k8su93wwEJ.Clear();
                        k8su93wwEJ.AddRange(hH8uUVITZd.ProductsSelected);

                        EcuuEWyskO.AllowBack = false;
                        EcuuEWyskO.AllowNext = false;
                        SAOu75XVmF.Soft = k8su93wwEJ;
                        Logger.Write("Requirements list updated");

                        SAOu75XVmF.Defined = jG4upnEXPt;
                        SAOu75XVmF.CheckRequirements();
                    }
                }

                if (e.PrevPage == EcuuEWyskO)
                {
                    if (e.Direction == Direction.Forward)
                        e.Page = emptyCreated() ? (WizardPage)x1PuRo1QEK : setupOrComplete();
                    else
                        e.Page = ErcVycOb3h;
                }

                if (e.Page == x1PuRo1QEK && e.PrevPage == ErcVycOb3h)
                {
                    k8su93wwEJ.Clear();
                    k8su93wwEJ.AddRange(hH8uUVITZd.ProductsSelected);
                }

                if (e.PrevPage == x1PuRo1QEK && e.Direction == Direction.Backward)
                    e.Page = ErcVycOb3h;

                if (e.PrevPage == x1PuRo1QEK && e.Direction == Direction.Forward)
                {
                    path = iHQuzG0JSh.UserSelectedInstallPath;
                    Regex invalidChars = new Regex("[<>\"|?*]");
                    bool pathValid = false;

                    // Only drive-letter paths pass, with at least three characters and ':' second,
                    // as in "C:\x". UNC paths and relative paths are rejected before any disk
                    // access.
                    if (path.Length >= 3 && path[1] == ':' && !invalidChars.IsMatch(path))
                    {
                        try
                        {
                            if (!Directory.Exists(path))
                                Directory.CreateDirectory(path);
                            else
                            {
                                // The path is joined without a separator, so "C:\Apps" gives a
                                // file named "C:\Appsreport123". For a true write test the path
                                // needs a trailing separator.
                                string filename = path + "report" + new Random().Next(0, 999999);
                                using (StreamWriter sw = new StreamWriter(filename))
                                    sw.WriteLine("Please, take some seconds to send this file to the developer. It help us to improve our products.");

                                // The pause gives the writer time to release the file before it is
                                // deleted. If the write or delete throws, the folder is treated as
                                // unusable.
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

                    if (pathValid)
                    {
                        Logger.Write("Install path: " + iHQuzG0JSh.UserSelectedInstallPath);
                        e.Page = setupOrComplete();
                    }
                    else
                    {
                        // Cancelling keeps the user on the path page. The error text is empty when
                        // the path failed the format test rather than a disk operation.
                        e.Cancel = true;
                        XtraMessageBox.Show("Cannot use the selected folder: " + (error != null ? error.Message : ""), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }

                if (e.PrevPage == Yj4uTGaFWl && e.Direction == Direction.Forward)
                {
                    // The license is read from the support page only on forward navigation, so
                    // each forward pass adds another entry.
                    o9HubkxmHw.Licenses.Add(t8MuKoRqPM.GetLicense());
                    e.Page = uk6xmy6Hs5();
                }

                if (e.PrevPage == ktgu5j3fvh && e.Direction == Direction.Forward)
                {
                    Logger.Write("Creating shortcuts");
                    akFuqCDVCY.CreateShortcuts();
                    // The custom parameter must be exactly "True", since the comparison is
                    // case-sensitive.
                    e.Page = o9HubkxmHw.GetCustomParam("createLogOnUninstall") == "True" ? xRZucrtU03() : EZuxqEoN1I();
                }
            }
            else
            {
                // This branch handles the limited mode, which offers uninstall only.
                if (e.Page == c4tuLx8Sns)
                {
                    hH8uUVITZd.ProductSelectChanged = FmcuX8qeOc;
                    hH8uUVITZd.RefreshProducts();

                    k8su93wwEJ.Clear();
                    k8su93wwEJ.AddRange(hH8uUVITZd.ProductsSelected);
                }

                if (e.PrevPage == c4tuLx8Sns && e.Direction == Direction.Forward)
                    e.Page = uninstalOrComplete();

                if (e.PrevPage == jOSVVvPG41)
                    e.Page = e.Direction == Direction.Forward ? setupOrComplete() : c4tuLx8Sns;
            }
        }

        private bool checkProductsRequirements()
        {
            List<ProductRequirement> proRs = new List<ProductRequirement>();

            foreach (IProductInstallInstruction instr in hH8uUVITZd.ProductsSelected)
                proRs.AddRange(instr.GetRequirements());

            // Returns true when at least one selected product declares a requirement. Products
            // with none add nothing.
            return proRs.Count > 0;
        }

        private bool emptyCreated()
        {
            return hH8uUVITZd.ProductsSelected.FindAll(zsTuG4hTCK).Count > 0;
        }

        private WizardPage uninstalOrComplete()
        {
            WrdV6dTQUD.AllowBack = WrdV6dTQUD.AllowNext = false;

            return jOSVVvPG41;
        }

        private WizardPage setupOrComplete()
        {
            // The first selected product becomes the current instruction. Both paths are taken
            // from that page's Location, and this throws when the selection is empty.
            o9HubkxmHw = hH8uUVITZd.ProductsSelected[0];

            o9HubkxmHw.InstallationPath = WrdV6dTQUD.Location;

            o9HubkxmHw.RealInstallationPath = WrdV6dTQUD.Location;

            return defaultConfigPage();
        }

        private WizardPage defaultConfigPage()
        {
            AbortPending = false;

            // In limited mode the support page is skipped even for service products.
            if (AppSettings.Instance.UseLimits)
            {
                Logger.Write(string.Format("Product version: {0}", o9HubkxmHw.ProductDescription.Version));
                return uk6xmy6Hs5();
            }

            Logger.Write("On welcome form, selected " + o9HubkxmHw.ProductDescription.Name);

            if (o9HubkxmHw.ProductDescription.ProductType == ProductTypeEnum.Service)
                return configureSupportPage();

            return uk6xmy6Hs5();
        }

        private WizardPage configureSupportPage()
        {
            Logger.Write("changed refresh");

            if (o9HubkxmHw.GetCustomParam("ProductSettings") == "True")
                Logger.Write("Changed refresh");

            // The same "True" test from above decides whether product settings are shown.
            t8MuKoRqPM.FillSetingUpReportPage(o9HubkxmHw, o9HubkxmHw.GetCustomParam("ProductSettings") == "True");

            Yj4uTGaFWl.AllowBack = false;
            Yj4uTGaFWl.AllowNext = false;

            t8MuKoRqPM.HeaderText = "File operations... " + o9HubkxmHw.ProductDescription;
            t8MuKoRqPM.Completed = cQyukoaGGp;

            return Yj4uTGaFWl;
        }

        /// <summary>
        /// This can be called from any thread. Off the UI thread it re-invokes itself synchronously
        /// through Invoke, and the inner call does the work. The outer call skips the rest because
        /// mi is set, so each step runs once.
        /// </summary>
        public void ReportProgress(string operationName, int progressState, bool writeToLog = true)
        {

            MethodInvoker mi = null;

            if (this.InvokeRequired)
            {
                mi = delegate
                {
                    ReportProgress(operationName, progressState, writeToLog);
                };

                this.Invoke(mi);
            }
            else
                UP2uCXAThl.ProgressState = progressState;
            // The operation text and log entry are written only on the UI thread.
            if (mi == null)
            {
                UP2uCXAThl.OperationText = operationName;
                if (writeToLog)
                {
                    object[] objArray1 = new object[4];
                    objArray1[0] = "Operation '";
                    objArray1[1] = progressState;
                    objArray1[2] = "', completed status: ";
                    objArray1[3] = operationName;
                    Logger.Write(string.Concat(objArray1));
                }
            }
        }
    }
}
