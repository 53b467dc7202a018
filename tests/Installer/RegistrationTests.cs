/*
 * Checks the recipe's registration steps against the current user's registry and the file system.
 * Install runs the register step and then extraction with NeedRegister set, and the later steps
 * read what was recorded back through GetFileListAction. Each test works in its own scratch
 * folder, but the registry keys are fixed paths that all tests share, which is why most tests end
 * by unregistering or undoing.
 */
using System.IO;
using System.Linq;
using InstInterface.InstallerActions;
using Microsoft.Win32;
using Xunit;

namespace Tests.Installer
{
    public class RegistrationTests
    {
        /// <summary>
        /// The recipe is expected to register under two fixed keys in HKEY_CURRENT_USER: its own
        /// product key and an entry in the Windows list of uninstallable programs.
        /// </summary>
        private const string ProductKey = @"Software\CyneRex\RU\GallaNo Demo\2.6.2.0";
        private const string AppsKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\GallaNo Demo:RU (2.6.2.0)";

        private static bool KeyExists(string path)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(path))
                return key != null;
        }

        /// <summary>Runs the recipe's first two install steps on an archive of two files.</summary>
        private static global::Instructions.Instructions Install(TestProcessor processor)
        {
            var recipe = new global::Instructions.Instructions { InstructionProcessor = processor };
            // Two files, one in Progs and one in Progs/Modules, give the product three directories
            // in all, which the counts in the tests below depend on.
            string zip = Scratch.Zip(processor.InstallPath, "Progs/GallaNo.exe", "exe", "Progs/Modules/a.cm", "module");
            Assert.True(new RegisterProductAction { Processor = processor, Product = recipe }.Do());
            // NeedRegister is set so that extraction records what it writes; the tests expect
            // GetFileListAction to find these files afterwards.
            Assert.True(new ExtractFilesAction { Processor = processor, Product = recipe, ArchivePath = zip, TargetDir = recipe.InstallProductPath, NeedRegister = true }.Do());
            return recipe;
        }

        [Fact]
        public void FileListFindsWhatRegisterAndExtractRecorded()
        {
            string root = Scratch.NewFolder();
            var processor = new TestProcessor { InstallPath = root, ChosenPath = root };
            var recipe = Install(processor);

            var list = new GetFileListAction { Processor = processor, Product = recipe };
            Assert.True(list.Do());

            Assert.Equal(recipe.InstallProductPath, list.InstallDir);
            Assert.Equal(2, list.PathList.OfType<FileInfo>().Count(f => f.Exists));
            // the product folder, Progs and Progs/Modules
            Assert.Equal(3, list.PathList.OfType<DirectoryInfo>().Count(d => d.Exists));
            Assert.True(KeyExists(AppsKey));
            // Unregistering clears the fixed keys for the next test; its result is not checked
            // here.
            new UnregisterProductAction { Processor = processor, Product = recipe }.Do();
        }

        [Fact]
        public void UnregisterRemovesTheRegistrationAndUndoRestoresIt()
        {
            string root = Scratch.NewFolder();
            var processor = new TestProcessor { InstallPath = root, ChosenPath = root };
            var recipe = Install(processor);
            var unregister = new UnregisterProductAction { Processor = processor, Product = recipe };

            Assert.True(unregister.Do());
            Assert.False(KeyExists(ProductKey));
            Assert.False(KeyExists(AppsKey));
            // With the registration gone, the file list has nothing to read and the step reports
            // failure.
            Assert.False(new GetFileListAction { Processor = processor, Product = recipe }.Do());

            // Undo is expected to put back what Do removed, including the recorded file list.
            unregister.Undo();
            Assert.True(KeyExists(AppsKey));
            var list = new GetFileListAction { Processor = processor, Product = recipe };
            Assert.True(list.Do());
            // Five is the 2 extracted files plus the product folder, Progs and Progs/Modules.
            Assert.Equal(5, list.PathList.Count);

            // The product key is deleted by hand to show that unregistering still succeeds, and
            // still removes the uninstall entry, when the product key is already missing.
            Registry.CurrentUser.DeleteSubKeyTree(ProductKey);
            Assert.True(unregister.Do());
            Assert.False(KeyExists(AppsKey));
        }

        [Fact]
        public void RegisterUndoRemovesBothKeys()
        {
            string root = Scratch.NewFolder();
            var processor = new TestProcessor { InstallPath = root };
            var recipe = new global::Instructions.Instructions { InstructionProcessor = processor };
            var register = new RegisterProductAction { Processor = processor, Product = recipe };

            Assert.True(register.Do());
            Assert.True(KeyExists(ProductKey));
            // The uninstall command must start with the quoted path of Uninstall\Uninstall.exe
            // inside the product folder, followed by a space.
            using (var key = Registry.CurrentUser.OpenSubKey(AppsKey))
                Assert.StartsWith("\"" + recipe.InstallProductPath + "\\Uninstall\\Uninstall.exe\" ", (string)key.GetValue("UninstallString"));
            register.Undo();
            Assert.False(KeyExists(ProductKey));
            Assert.False(KeyExists(AppsKey));
        }

        [Fact]
        public void DumpAndRestoreKeepAnExpandableValueUnexpanded()
        {
            const string path = @"Software\CyneRexTests\Dump";
            // An ExpandString value holding an environment reference shows whether the dump keeps
            // the raw text rather than the expanded one.
            using (var key = Registry.CurrentUser.CreateSubKey(path))
                key.SetValue("Tools", @"%HOME%\bin", RegistryValueKind.ExpandString);
            InstInterface.RegistryUtilities.RegKeyDump dump;
            using (var key = Registry.CurrentUser.OpenSubKey(path))
                dump = InstInterface.RegistryUtilities.DumpKey(key);
            // The key is deleted before restoring, so whatever the read below finds comes from the
            // dump alone.
            Registry.CurrentUser.DeleteSubKeyTree(path);

            // RestoreKey returns an open key, which is closed at once.
            InstInterface.RegistryUtilities.RestoreKey(dump).Close();

            using (var key = Registry.CurrentUser.OpenSubKey(path))
                Assert.Equal(@"%HOME%\bin", key.GetValue("Tools", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
            Registry.CurrentUser.DeleteSubKeyTree(path);
        }

        [Fact]
        public void RecipeUninstallRemovesTheFilesAndTheRegistration()
        {
            string root = Scratch.NewFolder();
            var processor = new TestProcessor { InstallPath = root, ChosenPath = root };
            var recipe = Install(processor);
            // GetFullPath makes the recipe's path absolute so the checks after uninstalling look
            // at the same folder.
            string productFolder = Path.GetFullPath(recipe.InstallProductPath);
            Assert.True(File.Exists(Path.Combine(productFolder, "Progs/Modules/a.cm")));

            // Setting the status to Uninstall makes DoActions run the uninstall steps; Success is
            // read with no wait, so the test expects the run to be finished when DoActions
            // returns, with no errors and both the folder and the product key gone.
            recipe.Status = InstInterface.ProductInstructionStatusEnum.Uninstall;
            recipe.DoActions();

            Assert.True(processor.Success);
            Assert.Empty(processor.Errors);
            Assert.False(Directory.Exists(productFolder));
            Assert.False(KeyExists(ProductKey));
        }
    }
}
