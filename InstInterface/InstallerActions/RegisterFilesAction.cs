using System;
using System.Collections.Generic;
using System.IO;

namespace InstInterface.InstallerActions
{
    public class RegisterFilesAction : InstallerAction
    {
        /// <summary>
        /// Parent of the manufacturer's key under HKCU that holds the product registrations.
        /// </summary>
        public static string UninstallLocation = @"Software\";

        /// <summary>
        /// When null, Do creates no "File List" subkey and records nothing.
        /// </summary>
        private List<FileSystemInfo> fileList = null;

        public override string Name
        {
            get { return "Adding Control Panel entry"; }
        }

        public List<FileSystemInfo> FileList
        {
            get { return fileList; }
            set { fileList = value; }
        }

        public override bool Do()
        {
            try
            {
                // The key name is Locale\Name\Version, so Locale "en", Name "App" and Version
                // "1.0" give the product's registration key "Software\Manufacturer\en\App\1.0".
                string productSubKeyName = String.Format(
                    @"{0}\{1}\{2}",
                        Product.ProductDescription.Locale,
                        Product.ProductDescription.Name,
                        Product.ProductDescription.Version);
                Processor.ReportProgress("Adding Control Panel entry", StartPercent, true);

                // Opened writable because the files subkey is created beneath it.
                using (Microsoft.Win32.RegistryKey regKey = 
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" +
                    Product.ProductDescription.Manufacturer +
                    @"\" + productSubKeyName, true))

                    if (FileList != null)
                        using (Microsoft.Win32.RegistryKey subkey = 
                            regKey.CreateSubKey(Constants.INSTALLER_FILES_KEY))
                        {
                            // Each value name is the item's full path, with the directory mark for
                            // folders and empty data for files. A path listed twice overwrites the
                            // same value.
                            foreach (FileSystemInfo fsi in FileList)
                                subkey.SetValue(fsi.FullName, 
                                    (fsi is DirectoryInfo) ? Constants.INSTALLER_FILES_KEY_VALUE : "");
                        }
            }
            catch (Exception e)
            {
                Logger.Write(
                    "In action : " + Name + Environment.NewLine +
                    "Error : " + e, 
                    Logger.MessageStatus.Error);
                // Returning false after this call tells the installer to stop.
                Processor.InstallProcessError("Error adding Control Panel "+
                    "entry : " + e.Message);
                return false;
            }
            return true;
        }

        public override void Undo()
        {
            try
            {
                string productSubKeyName = String.Format(
                    @"{0}\{1}\{2}",
                        Product.ProductDescription.Locale,
                        Product.ProductDescription.Name,
                        Product.ProductDescription.Version);

                // Rollback deletes only the recorded values. The files key itself is left in place.
                using (Microsoft.Win32.RegistryKey regKey =
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" +
                    Product.ProductDescription.Manufacturer +
                    @"\" + productSubKeyName + "\\" + Constants.INSTALLER_FILES_KEY, true))

                    foreach (FileSystemInfo fsi in FileList)
                        regKey.DeleteValue(fsi.FullName, false);
            }
            catch (Exception e)
            {
                // Errors during rollback are only logged, so the rest of the rollback and the
                // progress report still run.
                Logger.Write(
                    "In action : " + Name + Environment.NewLine +
                    "Error : " + e,
                    Logger.MessageStatus.Error);
            }
            Processor.ReportProgress("Removing Control Panel entry", StartPercent, true);
        }
    }
}
