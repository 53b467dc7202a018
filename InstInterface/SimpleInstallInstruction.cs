/*
 * Builds fixed action lists for installing and uninstalling a product, plus its shortcut list,
 * from fields a subclass sets. Installing registers the product, extracts SourceArchiveName into
 * the product's folder under the install path, then creates an uninstaller named by SelfDllName.
 * Uninstalling gets a file list, removes those files and unregisters the product. Updating has no
 * actions.
 */
using System.Collections.Generic;
using InstInterface.InstallerActions;

namespace InstInterface
{
    public abstract class SimpleInstallInstruction : ProductInstallInstructionBase
    {
        public enum NeededShortcutsEnum
        {
            None,

            Desctop,

            ProgramsMenu,

            Both
        }

        protected const string DirSlashy = "\\";

        protected string SourceArchiveName;

        protected string SelfDllName;

        /// <summary>
        /// Selects which shortcuts GetShortcuts builds; None gives an empty list.
        /// </summary>
        protected NeededShortcutsEnum NeededShortcuts;

        protected string ShortcutName;
        protected string ShortcutIconFile;
        protected string ShortcutTargetFile;

        protected override List<InstallerAction> InstallActions()
        {
            var res = new List<InstallerAction>();

            var regA = new RegisterProductAction { StartPercent = 0 };
            // TargetDir is InstallPath, separator, product name, separator; with InstallPath
            // "C:\Apps" and name "Foo" it becomes "C:\Apps\Foo\".
            var extractA = new ExtractFilesAction { StartPercent = 10, NeedRegister = true, ArchivePath = SourceArchiveName, TargetDir = InstructionProcessor.InstallPath + DirSlashy + ProductDescription.Name + DirSlashy };
            var createA = new CreateUninstallerAction { StartPercent = 90, UninstallDllName = SelfDllName };

            res.Add(regA);
            res.Add(extractA);
            res.Add(createA);

            return res;
        }

        protected override List<InstallerAction> UninstallActions()
        {
            var res = new List<InstallerAction>();

            var getListA = new GetFileListAction { StartPercent = 0 };
            // PathList is read from getListA here, while the list is built, so removal sees the
            // gathered paths only if getListA fills that same object.
            var removeFilesA = new RemoveFilesAction { StartPercent = 10, PathList = getListA.PathList };
            var unregA = new UnregisterProductAction { StartPercent = 90 };

            res.Add(getListA);
            res.Add(removeFilesA);
            res.Add(unregA);

            return res;
        }

        protected override List<ProductShortcut> GetShortcuts()
        {
            var res = new List<ProductShortcut>();

            // Both passes this test and the next, giving two shortcuts that differ only in
            // Destination.
            if (NeededShortcuts == NeededShortcutsEnum.Both || NeededShortcuts == NeededShortcutsEnum.Desctop)
            {
                // Name falls back to the product name when ShortcutName is null or empty; a null
                // ShortcutIconFile or ShortcutTargetFile concatenates as empty, leaving a path
                // that ends in the separator.
                var desktopShortcut = new ProductShortcut
                {
                    Destination = ShortcutDestinationEnum.Desktop,
                    Name = string.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName,
                    IconLocation = InstructionProcessor.InstallPath + DirSlashy + ProductDescription.Name + DirSlashy + ShortcutIconFile,
                    TargetPath = InstructionProcessor.InstallPath + DirSlashy + ProductDescription.Name + DirSlashy + ShortcutTargetFile
                };
                res.Add(desktopShortcut);
            }

            if (NeededShortcuts == NeededShortcutsEnum.Both || NeededShortcuts == NeededShortcutsEnum.ProgramsMenu)
            {
                var menuShortcut = new ProductShortcut
                {
                    Destination = ShortcutDestinationEnum.ProgramsMenu,
                    Name = string.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName,
                    IconLocation = InstructionProcessor.InstallPath + DirSlashy + ProductDescription.Name + DirSlashy + ShortcutIconFile,
                    TargetPath = InstructionProcessor.InstallPath + DirSlashy + ProductDescription.Name + DirSlashy + ShortcutTargetFile
                };
                res.Add(menuShortcut);
            }

            return res;
        }

        /// <summary>
        /// Updating does nothing: the list returned is empty but not null.
        /// </summary>
        protected override List<InstallerAction> UpdateActions()
        {
            return new List<InstallerAction>();
        }
    }
}
