/*
 * Installs uninstall support for the current product by running four steps in order through one
 * composite action: extract an archive resource into an uninstall folder, write a settings file
 * flagged for uninstall, copy a file within the uninstall base path, and register the settings
 * file and copied file. Every path is built from one base path formatted from the install path and
 * the product's locale, name and version. The composite is kept in a field so that Undo hands
 * reversal to the same steps that Do ran.
 */
using System.Collections.Generic;
using System.IO;
using DotNet4Replacement;
using InstInterface;
using InstHost;
using InstResources;
using Resources;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Defines the CreateUninstallerAction class
    /// </summary>
    public class CreateUninstallerAction : InstallerAction
    {
        // Define the action name
        public override string Name
        {
            get { return Strings.CreateUninstallerAction; }
        }

        /// <summary>
        /// Created once and reused by every call to Do, which rebuilds its step list each time.
        /// </summary>
        private readonly CompositeAction installActions = new CompositeAction();

        /// <summary>
        /// Uninstall resource name
        /// </summary>
        private string _uninstallResourceName;
        public string UninstallResourceName
        {
            get { return _uninstallResourceName; }
            set { _uninstallResourceName = value; }
        }

        /// <summary>
        /// Uninstall DLL name
        /// </summary>
        private string _uninstallDllName;
        public string UninstallDllName
        {
            get { return _uninstallDllName; }
            set { _uninstallDllName = value; }
        }

        public override bool Do()
        {
            // Package resources
            var installPath = Processor.InstallPath;
            var language = Product.ProductDescription.Locale;
            var productName = Product.ProductDescription.Name;
            var version = Product.ProductDescription.Version;
            // Later paths are appended to this with plain concatenation, which adds no separator
            // itself, so any separator must come from the format or the appended name strings.
            var uninstallBasePath = string.Format(Strings.UninstallPathFormat, installPath, language, productName, version);
            var uninsSettingsPath = uninstallBasePath + Strings.UninstallSettingsFileName;

            // Package uninstall files
            var extractAction = new ExtractFilesAction();
            extractAction.NeedRegister = true;
            extractAction.ArchiveResource = UninstallResourceName;
            extractAction.TargetDir = uninstallBasePath + Strings.UninstallFolderName;

            // Create uninstall settings file
            var saveSettingsAction = new CustomAction();
            saveSettingsAction.CustomName = Strings.SaveUninstallSettingsAction;
            saveSettingsAction.StartPercent = 80;
            saveSettingsAction.DoFunc = () =>
            {
                var appSettings = new AppSettings();
                appSettings.Uninstall = true;
                appSettings.DefaultSelected = Product.ProductDescription.Name;
                // A false result from Save becomes an exception carrying the file path, instead of
                // a false return from this step.
                if (false == appSettings.Save(uninsSettingsPath))
                {
                    throw new System.Exception(string.Format(Strings.SaveUninstallSettingsActionError, uninsSettingsPath));
                }
                return true;
            };
            saveSettingsAction.UndoFunc = () =>
            {
                // Any error from the delete is swallowed so that undoing this step never throws.
                try { File.Delete(uninsSettingsPath); }
                catch { }
            };


            // Copy the uninstall file
            var copyFileAction = new CopyFileAction();
            copyFileAction.FilePath = uninstallBasePath + Strings.UninstallSourceFileName;
            copyFileAction.CopyFilePath = uninstallBasePath + Strings.UninstallFileName;
           
            // Register components
            var registerAction = new RegisterFilesAction();
            registerAction.StartPercent = 90;
            var fileList = new List<FileSystemInfo>();
            // FileInfo objects can be built for paths that do not exist yet; these files are only
            // created by the earlier steps when the composite runs.
            fileList.Add(new FileInfo(uninsSettingsPath));
            fileList.Add(new FileInfo(uninstallBasePath + Strings.UninstallFileName));
            registerAction.FileList = fileList;

            // Define the process execution
            installActions.Product = Product;
            installActions.Processor = this.Processor;
            // The composite takes this action's start and end percentages, so its steps report
            // progress inside this action's range.
            installActions.StartPercent = this.StartPercent;
            installActions.EndPercent = this.EndPercent;
            // Clearing first keeps a repeated Do from adding the four steps a second time.
            installActions.Actions.Clear();
            installActions.Actions.Add(extractAction);
            installActions.Actions.Add(saveSettingsAction);
            installActions.Actions.Add(copyFileAction);
            installActions.Actions.Add(registerAction);

            // Execute the actions
            return installActions.Do();
        }

        public override void Undo()
        {
            installActions.Undo();
        }
    }
}
