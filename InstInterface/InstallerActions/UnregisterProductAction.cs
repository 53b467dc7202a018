#region

using System;
using System.Collections.Generic;
using Microsoft.Win32;

#endregion

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// This action unregisters a Product.
    /// </summary>
    public class UnregisterProductAction : InstallerAction
    {
        private List<RegistryUtilities.RegKeyDump> m_savedKey = new List<RegistryUtilities.RegKeyDump>();
        private ProductDescription m_Updated;

        /// <summary>
        /// Product data for the updated product
        /// </summary>
        public ProductDescription Updated
        {
            set { m_Updated = value; }
            get { return m_Updated; }
        }

        /// <summary>
        /// Action Name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "UnregisterProduct";
            }
        }

        /// <summary>
        /// Run the install action. The removed registry keys are saved so they can be restored.
        /// </summary>
        public override bool Do()
        {
            // Updated, when set, takes precedence over the product of this instruction.
            ProductDescription toDelete = (Updated != null)
                ? Updated
                : Product.ProductDescription;

            string uninstallEntryName = toDelete.OldInstallStyle
                ? toDelete.Name
                : String.Format(InstallUtilities.GetCultureString("IDS_TOKEN"),
                                         toDelete.Name, toDelete.Locale, toDelete.Version);

            string productSubKeyName = toDelete.OldInstallStyle
                ? toDelete.Name
                : String.Format(InstallUtilities.GetCultureString("IDS_VERSIONFORMAT"),
                                         toDelete.Locale, toDelete.Name, toDelete.Version);

            // Only keys saved by the latest run are restored by Undo.
            m_savedKey.Clear();

            try
            {
                string manufacturerKeyName = InstInterface.InstallerActions.RegisterFilesAction.UninstallLocation + toDelete.Manufacturer;

                // OpenSubKey returns null for a missing key. A missing manufacturer key or product
                // subkey leaves nothing to remove here, and the next step still runs.
                using (RegistryKey manufacturerKey = Registry.CurrentUser.OpenSubKey(manufacturerKeyName, true))
                {
                    if (manufacturerKey != null)
                    {
                        // The key is dumped before it is deleted, so Undo can restore it.
                        m_savedKey.Add(RegistryUtilities.DumpKey(manufacturerKey));
                        manufacturerKey.DeleteSubKeyTree(productSubKeyName, false);
                    }
                }

                // This is reached unless removing the product key threw.
                using (RegistryKey uninstallKey = Registry.CurrentUser.OpenSubKey(InstallUtilities.GetCultureString("IDS_REGSW"), true))
                {
                    m_savedKey.Add(RegistryUtilities.DumpKey(uninstallKey));
                    uninstallKey.DeleteSubKey(uninstallEntryName);
                }
            }
            catch (Exception e)
            {
                Logger.Write(InstallUtilities.GetCultureString("IDS_FAILED") + Name 
                    + InstallUtilities.GetCultureString("IDS_REASON")
                    + e, Logger.MessageStatus.Warning); 
            }

            Processor.ReportProgress("UnregisterProduct", StartPercent, true);                             
            // This always returns true, so an unregister failure never stops the uninstall. It
            // only logs a warning.
            return true;
        }

        /// <summary>
        /// Restore a deleted product.
        /// </summary>
        public override void Undo()
        {
            try
            {
                // Keys are restored in the order they were saved. The first failure stops the
                // remaining restores.
                foreach (RegistryUtilities.RegKeyDump key in m_savedKey)
                {
                    RegistryUtilities.RestoreKey(key);
                }
            }
            catch (Exception e)
            {
                Logger.Write(InstallUtilities.GetCultureString("IDS_FAILED") + Name + InstallUtilities.GetCultureString("IDS_REASON")
                              + e, Logger.MessageStatus.Warning); 
            }
        }
    }
}
