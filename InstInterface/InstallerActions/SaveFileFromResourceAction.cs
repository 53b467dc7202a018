/*
 * Writes the bytes of a named resource from ResourcesProvider to FilePath and, when NeedRegister
 * is set, records that path under the product's key in the current user's registry. Do logs any
 * failure, reports it to Processor when one is attached, and returns false. Undo deletes the file,
 * removes the registry value and reports progress. The registry path in both is built from
 * LocTable constants plus the product description's manufacturer, locale, name and version.
 */
#region Usings

using System;
using System.IO;
using InstResources;
using Microsoft.Win32;

#endregion

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// This action performes saving the specified file to a specified
    /// location from it's resource
    /// </summary>
    public class SaveFileFromResourceAction : InstallerAction
    {
        #region Fields

        private string resourceName;
        private string filePath;
        /// <summary>
        /// When true, Do also writes a registry value for FilePath; Undo tries to remove that value
        /// whatever this flag holds.
        /// </summary>
        private bool needRegister;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the name of the action
        /// </summary>
        public override string Name
        {
            // Fixed text that the log messages in Do and Undo use to identify this action.
            get { return "SaveFileFromResourceAction"; }
        }

        /// <summary>
        /// Gets or sets the name of the resource
        /// </summary>
        public string ResourceName
        {
            get { return resourceName; }
            set { resourceName = value; }
        }

        /// <summary>
        /// Gets or sets the path to the destination file
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// Gets or sets whether the new file should be added to product's installed files assoc
        /// </summary>
        public bool NeedRegister
        {
            get { return needRegister; }
            set { needRegister = value; }
        }

        #endregion

        /// <summary>
        /// Performes the action
        /// </summary>
        public override bool Do()
        {
            try
            {
                byte[] resource = ResourcesProvider.GetResource(ResourceName);
                // WriteAllBytes creates the file or overwrites an existing one, so a repeated Do
                // replaces the previous contents.
                File.WriteAllBytes(FilePath, resource);

                if (NeedRegister)
                {
                    // The inner try reports registry failures with their own message, separately
                    // from resource or file errors.
                    try
                    {
                        //Creating record about file in registry
                        string productSubKeyName = string.Format(LocTable.SubKeyName, Product.ProductDescription.Locale,
                                                                     Product.ProductDescription.Name,
                                                                     Product.ProductDescription.Version);
                        // Progress is reported at EndPercent before the registry work is done.
                        if (Processor != null)
                            Processor.ReportProgress(LocTable.ExternalActionRegisterFiles, EndPercent, true);

                        // The key is opened writable. If it does not exist, OpenSubKey returns
                        // null and the CreateSubKey call below throws, which the inner catch turns
                        // into a false result.
                        using (RegistryKey productSubKey = Registry.CurrentUser.OpenSubKey(LocTable.ProductFilesRegistryPath +
                                                                                    Product.ProductDescription
                                                                                           .Manufacturer
                                                                                    +
                                                                                    LocTable.PathAssocProductFilesRegistry
                                                                                    + productSubKeyName, true))
                        {
                            using (RegistryKey subKey = productSubKey.CreateSubKey(LocTable.ArrayKeyBasedOnRelativePath))
                            {
                                // The value name is the full destination path and its data is
                                // LocTable.RelativeFilePath, so saving to the same path again
                                // overwrites the value rather than adding a new one.
                                subKey.SetValue(FilePath, LocTable.RelativeFilePath);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Write("Fails to register in registry saved from resource file " + Name +
                                     LocTable.Error + ex, Logger.MessageStatus.Error);
                        if (Processor != null)
                            Processor.InstallProcessError(LocTable.ErrorCreationOfRegistryKey + ex.Message);
                        // The file written above stays on disk when this branch returns false.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while Processor receives only its message.
                Logger.Write(string.Format("An error occured while Saving file from resource file {0}, {1}", Name, ex),
                             Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError(string.Format("An error occured while Saving file from resource file {0}, {1}",
                                                                Name, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Undoes the action
        /// </summary>
        public override void Undo()
        {
            // Undo never throws: this outer catch discards any exception raised inside it.
            try
            {
                // File.Delete does not throw when the file is already missing.
                File.Delete(FilePath);
                try
                {
                    string productSubKeyName = string.Format(LocTable.SubKeyName, Product.ProductDescription.Locale,
                                                                 Product.ProductDescription.Name,
                                                                 Product.ProductDescription.Version);
                    using (RegistryKey productSubKey =
                        Registry.CurrentUser.OpenSubKey(
                            LocTable.ProductFilesRegistryPath + Product.ProductDescription.Manufacturer +
                            LocTable.PathAssocProductFilesRegistry + productSubKeyName +
                            LocTable.fileAssocSuffix, true))
                    {
                        // Passing false makes DeleteValue ignore a missing value. This key path
                        // ends with fileAssocSuffix.
                        productSubKey.DeleteValue(FilePath, false);
                    }
                }
                catch (Exception ex)
                {
                    // Registry errors are only logged, so Undo still goes on to report progress.
                    Logger.Write("Error: " + this.Name + LocTable.Error + ex, Logger.MessageStatus.Error);
                }

                // Unlike Do, this call does not check Processor for null. A null Processor would
                // throw here, and the outer catch would swallow that exception.
                Processor.ReportProgress(LocTable.ExternalActionUnregisterFiles, StartPercent, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
