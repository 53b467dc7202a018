/*
 * Picks the product install instruction to run from an assembly, gives it a status by comparing it
 * with what is already registered, and sets the wizard page titles for the current mode.
 * ProcessInstructions creates each matching type through reflection, checks registration through
 * Utils, and stores the result in pendingInstruction and collectedProducts. CompareVersionStrings
 * orders version strings that may carry a dash suffix. SelectCase chooses page titles according to
 * AppSettings.Instance.JustStandInst and then shows the welcome page.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraWizard;
using DevExpress.XtraEditors;
using InstInterface;
using System.Drawing.Imaging;
using SupportLib;
using SupportLib.UserAreaFunctions;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        private void ProcessInstructions(Assembly asm, string interfaceNamespace, string interfaceName)
        {
            Type[] types = asm.GetTypes();
            List<ProductDescription> productDescriptions;
            IProductInstallInstruction instruction;
            for (int i = 0; i < types.Length; i++)
            {
                // Types are matched by the full interface name, built from the namespace, the base
                // name and the interfaceName suffix.
                if (types[i].GetInterface(interfaceNamespace + ".IProductInstallInstruction" + interfaceName) == null)
                    continue;
                // Types declared in the interface namespace itself are skipped, so only
                // implementations from other namespaces are used.
                if (types[i].Namespace == interfaceNamespace)
                    continue;
                // Инстанцируем IProductInstallInstruction через Reflection и Query для них состояния
                instruction = (IProductInstallInstruction)Activator.CreateInstance(types[i]);
                // pendingInstruction is assigned at the end of the loop, so only the first
                // eligible type is processed. Later matches are still instantiated but then
                // skipped.
                if (pendingInstruction != null)
                    continue;
                if (AppSettings.Instance.UseProductLocalization)
                    UserAreaLocalization.Localization = instruction.ProductDescription.Localization;
                // The processor is attached before the status logic because the uninstall branch
                // writes InstallDir through instruction.InstructionProcessor.
                instruction.InstructionProcessor = this;
                Logger.Write(string.Format("Обновление {2} {0} {1}", instruction.ProductDescription.DisplayName,
                    instruction.ProductDescription.Version, instruction.ProductDescription.BuildDate.ToShortDateString()));
                // Ищем продукты данной версии и более старых (возможно, других линеек продуктов)
                bool isCurrentVersionInstalled = Utils.CheckProductRegistration(instruction.ProductDescription.Name,
                    instruction.ProductDescription.Localization, instruction.ProductDescription.DisplayName, instruction.ProductDescription.Version,
                    out var installedProduct, out productDescriptions);
                if (AppSettings.Instance.JustStandInst)
                {
                    if (isCurrentVersionInstalled)
                    {
                        Logger.Write(string.Format("{0} уже установлен версии {1} и более новее тестовой", installedProduct.DisplayName,
                            installedProduct.Version, installedProduct.BuildDate.ToShortDateString()));
                    }
                    if (isCurrentVersionInstalled && instruction.ProductDescription.Version.CompareTo(installedProduct.Version) == 0
                        && instruction.ProductDescription.BuildDate == installedProduct.BuildDate)
                    {
                        // Everything from "\SupportLib" plus the localization onward is cut off.
                        // For example, a path of the form X\SupportLib<loc>\Y yields X. If the
                        // marker is absent, the whole path is kept.
                        string[] installDirParts = installedProduct.InstallDir.Split(new string[] { @"\SupportLib" + installedProduct.Localization }, StringSplitOptions.RemoveEmptyEntries);
                        instruction.InstructionProcessor.InstallDir = installDirParts[0];
                        instruction.Status = ProductInstructionStatusEnum.Uninstall;
                        Logger.Write(string.Format("Удаление {0}", instruction.ProductDescription.DisplayName));
                    }
                    else
                    {
                        instruction.Status = ProductInstructionStatusEnum.Disabled;
                        Logger.Write(string.Format("Обновление {0} не требуестя", instruction.ProductDescription.DisplayName));
                    }
                }
                else if (isCurrentVersionInstalled)
                {
                    Logger.Write(string.Format("{0} уже установлен версии {1} и более новее тестовой", installedProduct.DisplayName,
                        installedProduct.Version, installedProduct.BuildDate.ToShortDateString()));
                    instruction.Status = ProductInstructionStatusEnum.Disabled;
                    Logger.Write(string.Format("Обновление {0} не требуестя", instruction.ProductDescription.DisplayName));
                }
                else if (productDescriptions.Count > 0)
                {
                    instruction.Status = ProductInstructionStatusEnum.Update;
                    Logger.Write(string.Format("Обновление {0}", instruction.ProductDescription.DisplayName));
                }
                else
                {
                    instruction.Status = ProductInstructionStatusEnum.Install;
                    Logger.Write(string.Format("Установка {0}", instruction.ProductDescription.DisplayName));
                }
                // Related products found in registration are collected for the selected
                // instruction.
                collectedProducts.AddRange(productDescriptions);
                pendingInstruction = instruction;
            }
        }

        /// <summary>
        /// Returns a negative, zero or positive result. The numeric part before the first dash is
        /// compared with Version, so a string like "1" with no minor part makes the Version
        /// constructor throw.
        /// </summary>
        private static int CompareVersionStrings(string a, string b)
        {
            if (a == b)
                return 0;
            string aNumber = a;
            string aSuffix = "";
            string bNumber = b;
            string bSuffix = "";
            if (a.Contains("-"))
            {
                aNumber = a.Substring(0, a.IndexOf("-"));
                // The suffix keeps the leading dash. For example, "2.1-rc" gives number "2.1" and
                // suffix "-rc".
                aSuffix = a.Substring(a.IndexOf("-"), a.Length - a.IndexOf("-"));
            }
            if (b.Contains("-"))
            {
                bNumber = b.Substring(0, b.IndexOf("-"));
                bSuffix = b.Substring(b.IndexOf("-"), b.Length - b.IndexOf("-"));
            }
            Version aVersion = new Version(aNumber);
            Version bVersion = new Version(bNumber);
            // Numeric parts decide first. For example, "1.10" is greater than "1.9", unlike a
            // plain text comparison.
            if (aVersion != bVersion)
                return aVersion.CompareTo(bVersion);
            // When the numbers are equal, a version without a suffix ranks above a suffixed one,
            // so "1.0-beta" is less than "1.0".
            if (aSuffix == "" && bSuffix != "")
                return 1;
            if (aSuffix != "" && bSuffix == "")
                return -1;
            // Two suffixes are compared as text using string.Compare with the current culture.
            return string.Compare(aSuffix, bSuffix);
        }

        public void SelectCase()
        {
            // The two modes assign different titles to the same three pages.
            if (AppSettings.Instance.JustStandInst)
            {
                progressPage.Text = "Установка";
                summaryPage.Text = "Итоги установки";
                completionPage.Text = "Выбор продуктов для установки/обновления";
            }
            else
            {
                progressPage.Text = "Лицензионное соглашение";
                summaryPage.Text = "Установка";
                completionPage.Text = "Готово";
            }
            // The wizard always restarts at the welcome page after the titles are set.
            wizardControl.SelectedPage = welcomePage;
        }
    }
}
