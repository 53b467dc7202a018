/*
 * Sets the installer wizard's page titles for demo or normal mode and finds the single product
 * that an instruction assembly offers. ProceedProducts scans an assembly for classes that
 * implement a named interface outside that interface's own namespace. It creates the first match,
 * binds it to this form as its processor, and sets its status from the product registration check.
 * Along the way it records an install path and any dependent products in shared form state. The
 * loadedProduct field holds the accepted instruction, so once it is set, a later match is not
 * accepted. VersionStringCompare orders version strings that may carry a build suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Global;
using InstInterface;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstResources;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using DevExpress.Utils.Frames;
using SupportLib;
using UserAreaLocalization = SupportLib.UserAreaFunctions.UserAreaLocalization;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        #region Implementation of IProductInstallInstructionProcessor

        /// <summary>
        /// Sets the titles of three wizard pages from the demo setting, then moves the wizard to
        /// the welcome page.
        /// </summary>
        public void SelectCase()
        {
            if (AppSettings.Instance.Demo)
            {
                productListPage.Text = "Choose demo products";
                checkInstalledPage.Text = "Manage demo storages";
                completionPage.Text = "Demo installation completed";
            }
            else
            {
                productListPage.Text = "Choose products";
                checkInstalledPage.Text = "Manage storages";
                completionPage.Text = "Installation completed";
            }

            wizardControl.SelectedPage = welcomePage;
        }

        #endregion

        #region Private proceedings
        private void ProceedProducts(Assembly asm, string interfaceNamespace, string interfaceName)
        {
            IProductInstallInstruction instr;
            ProductDescription newProduct;
            ProductDescription describingProduct;
            List<ProductDescription> dependency;
            bool productIsRegistered;

            Type[] derivedTypes = asm.GetTypes();
            for (int i = 0; i < derivedTypes.Length; i++)
            {
                Type derivedType = derivedTypes[i];

                // A type qualifies only if it implements the interface named by namespace plus
                // name and is declared outside that namespace, so types in the interface's own
                // namespace are passed over.
                if (derivedType.GetInterface(interfaceNamespace + "." + interfaceName) == null || derivedType.Namespace == interfaceNamespace)
                    continue;

                instr = (IProductInstallInstruction) Activator.CreateInstance(derivedType);

                // Only the first accepted instruction is kept; later matching types are still
                // created on the line above and then skipped.
                if (loadedProduct != null)
                    continue;

                newProduct = instr.ProductDescription;

                // The first product sets the user-area locale only when none is set yet.
                if (String.IsNullOrEmpty(UserAreaLocalization.Localization))
                    UserAreaLocalization.Localization = newProduct.Locale;

                instr.InstructionProcessor = this;
                Logger.Write(String.Format("Found {0} version {1} ({2})", newProduct.Name, newProduct.Version, newProduct.BuildDate.ToShortDateString()));

                // The check returns the installed description and a dependency list through out
                // parameters, and the branches below read them.
                productIsRegistered = SupportLib.Utils.CheckProductRegistration(newProduct.Manufacturer, newProduct.Locale, newProduct.Name, instr.ProductDescription.Version, out describingProduct, out dependency);

                if (AppSettings.Instance.Demo)
                {
                    if (productIsRegistered)
                    {
                        Logger.Write(String.Format("Installed {0} version {1} ({2})", describingProduct.Name, describingProduct.Version, describingProduct.BuildDate.ToShortDateString()));

                        // In demo mode, a registered product is Changed only when its version text
                        // equals the installed one by ordinal comparison and its build date is
                        // later; any other registered case is Unchanged.
                        if (String.CompareOrdinal(newProduct.Version, describingProduct.Version) == 0 &&
                            instr.ProductDescription.BuildDate > describingProduct.BuildDate)
                        {
                            // Keeps the text before the first new line that is followed by the
                            // locale, and stores it as the install path on the processor, which is
                            // this form.
                            string directory = describingProduct.InstallDir.Split(new string[] {Environment.NewLine + describingProduct.Locale}, StringSplitOptions.RemoveEmptyEntries)[0];
                            instr.InstructionProcessor.InstallPath = directory;
                            instr.Status = ProductInstructionStatusEnum.Changed;
                            Logger.Write(String.Format("Changed - {0}", newProduct.Name));
                        }
                        else
                        {
                            instr.Status = ProductInstructionStatusEnum.Unchanged;
                            Logger.Write(String.Format("Unchanged - {0}", newProduct.Name));
                        }
                    }
                    else
                    {
                        instr.Status = ProductInstructionStatusEnum.Unchanged;
                        Logger.Write(String.Format("Unchanged - {0}", newProduct.Name));
                    }
                }
                else if (productIsRegistered)
                {
                    Logger.Write(String.Format("Installed {0} version {1} ({2})", describingProduct.Name, describingProduct.Version, describingProduct.BuildDate.ToShortDateString()));
                    // The registered folder is <install path>\<locale>\<name>\<version>: its install
                    // path becomes the folder the uninstall or reinstall works in.
                    string[] dirs = describingProduct.InstallDir.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    // For example, C:\Apps\en\Prod\2.1 splits into five parts, and joining the
                    // first two gives C:\Apps; empty parts from leading or doubled separators are
                    // dropped before the join.
                    choosePathControl.UserSelectedInstallPath = string.Join("\\", dirs, 0, dirs.Length - 3);
                    instr.Status = ProductInstructionStatusEnum.Unchanged;
                    Logger.Write(String.Format("Unchanged - {0}", newProduct.Name));
                }
                else if (dependency.Count <= 0)
                {
                    instr.Status = ProductInstructionStatusEnum.Ready;
                    Logger.Write(String.Format("Ready - {0}", newProduct.Name));
                }
                else
                {
                    instr.Status = ProductInstructionStatusEnum.Broken;
                    Logger.Write(String.Format("Broken - {0}", newProduct.Name));
                }

                // Dependencies from the check are added to the form's list whichever branch set
                // the status.
                otherProducts.AddRange(dependency);
                loadedProduct = instr;
            }
        }

        /// <summary>
        /// Returns a positive value when oldVersion ranks above newVersion, a negative value when
        /// it ranks below, and zero when they are equal.
        /// </summary>
        private static int VersionStringCompare(string oldVersion, string newVersion)
        {
            string oldBuild;
            string newBuild;
            string oldBuildVer = "";
            string newBuildVer = "";
            Version oldVer;
            Version newVer;

            if (oldVersion == newVersion)
                return 0;

            //Separating version components.
            oldBuild = oldVersion;
            newBuild = newVersion;
            // Splits each string at its first "build": the part before it is parsed as a Version,
            // and the part from "build" onward is kept as text, e.g. 1.2.3build7 gives 1.2.3 and
            // build7.
            if (oldVersion.Contains("build"))
            {
                oldBuild = oldVersion.Substring(0, oldVersion.IndexOf("build"));
                oldBuildVer = oldVersion.Substring(oldVersion.IndexOf("build"), oldVersion.Length - oldVersion.IndexOf("build"));
            }
            if (newVersion.Contains("build"))
            {
                newBuild = newVersion.Substring(0, newVersion.IndexOf("build"));
                newBuildVer = newVersion.Substring(newVersion.IndexOf("build"), newVersion.Length - newVersion.IndexOf("build"));
            }

            //Comparing versions.
            oldVer = new Version(oldBuild);
            newVer = new Version(newBuild);
            if (oldVer != newVer)
                return oldVer.CompareTo(newVer);
            // When the numeric parts are equal, a version without a build suffix ranks above one
            // with it, so 1.2 against 1.2build3 returns 1.
            if (oldBuildVer == "" && newBuildVer != "")
                return 1;
            if (oldBuildVer != "" && newBuildVer == "")
                return -1;
            // Suffixes are compared as culture-sensitive text, not as numbers, so build10 ranks
            // below build3.
            return String.Compare(oldBuildVer, newBuildVer);
        }
        #endregion
    }
}
