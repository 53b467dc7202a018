/*
 * Runs single installer actions directly on scratch folders and checks the files they leave:
 * archive extraction with its undo and refusals, removal of listed paths, licence saving, settings
 * import, module settings trimming and the round trip of the installer's own settings file. Each
 * action is set up through its properties and started with Do; most tests also check the boolean
 * Do returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using InstInterface;
using InstInterface.InstallerActions;
using Xunit;

namespace Tests.Installer
{
    public class FileStepsTests
    {
        [Fact]
        public void ExtractWritesTheArchiveIntoTheTargetFolder()
        {
            string root = Scratch.NewFolder();
            string zip = Scratch.Zip(root, "Progs/GallaNo.exe", "exe", "readme.txt", "hello");
            // The target is given with a backslash, while the checks reach the same folder through
            // forward slashes.
            string target = root + "\\product";

            Assert.True(new ExtractFilesAction { Processor = new TestProcessor(), ArchivePath = zip, TargetDir = target }.Do());

            // Folders named inside entries, such as Progs, are created under the target.
            Assert.Equal("exe", File.ReadAllText(Path.Combine(root, "product/Progs/GallaNo.exe")));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "product/readme.txt")));
        }

        /// <summary>A stream that cannot seek, so a zip written through it gives each size after the data.</summary>
        private class ForwardOnlyStream : MemoryStream
        {
            public override bool CanSeek { get { return false; } }
        }

        [Fact]
        public void ExtractWritesAnEntryWhoseSizeFollowsItsData()
        {
            string root = Scratch.NewFolder();
            var stream = new ForwardOnlyStream();
            using (var zip = new ZipOutputStream(stream))
            {
                zip.PutNextEntry(new ZipEntry("readme.txt"));
                zip.Write(new byte[] { 104, 105 }, 0, 2);
            }
            // MemoryStream.ToArray still works after the zip stream has closed it, so the finished
            // bytes can be saved as a file.
            File.WriteAllBytes(Path.Combine(root, "archive.zip"), stream.ToArray());

            Assert.True(new ExtractFilesAction { Processor = new TestProcessor(), ArchivePath = Path.Combine(root, "archive.zip"), TargetDir = root + "\\product" }.Do());

            Assert.Equal("hi", File.ReadAllText(Path.Combine(root, "product/readme.txt")));
        }

        [Fact]
        public void ExtractReadsAnArchiveOpenElsewhereAndFailsWithoutOne()
        {
            string root = Scratch.NewFolder();
            string zip = Scratch.Zip(root, "readme.txt", "hello");

            // Another read handle holds the archive open during the extraction, and it still
            // succeeds.
            using (File.OpenRead(zip))
                Assert.True(new ExtractFilesAction { Processor = new TestProcessor(), ArchivePath = zip, TargetDir = root + "\\product" }.Do());
            // With FromStream set, the archive comes from the named resource; a name that does not
            // exist makes Do return false.
            Assert.False(new ExtractFilesAction { Processor = new TestProcessor(), ArchiveResource = "missing.pack", FromStream = true, TargetDir = root + "\\other" }.Do());
        }

        [Fact]
        public void ExtractUndoWithoutProcessorRemovesOnlyWhatItWrote()
        {
            string root = Scratch.NewFolder();
            string zip = Scratch.Zip(root, "mine.txt", "archive", "new.txt", "archive");
            Directory.CreateDirectory(Path.Combine(root, "product"));
            File.WriteAllText(Path.Combine(root, "product/mine.txt"), "mine");
            // No Processor is set, so both Do and Undo run without one here.
            var extract = new ExtractFilesAction { ArchivePath = zip, TargetDir = root + "\\product" };

            // Do overwrites mine.txt with the archive's copy; after Undo its old text is back, and
            // new.txt, which did not exist before, is gone.
            Assert.True(extract.Do());
            extract.Undo();

            Assert.Equal("mine", File.ReadAllText(Path.Combine(root, "product/mine.txt")));
            Assert.False(File.Exists(Path.Combine(root, "product/new.txt")));
        }

        [Fact]
        public void ExtractRefusesAnEntryOutsideTheTargetFolder()
        {
            string root = Scratch.NewFolder();
            // The second entry climbs out of the target with ../.
            string zip = Scratch.Zip(root, "ok.txt", "ok", "../outside.txt", "evil");
            var processor = new TestProcessor();

            // Do fails, nothing lands outside the target, and exactly one error reaches the
            // processor.
            Assert.False(new ExtractFilesAction { Processor = processor, ArchivePath = zip, TargetDir = root + "\\product" }.Do());

            Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
            Assert.Single(processor.Errors);
        }

        [Fact]
        public void RemoveFilesDeletesExactlyTheListedFilesAndFolders()
        {
            string root = Scratch.NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "a/sub"));
            foreach (var name in new[] { "a/1.txt", "a/2.txt", "a/sub/3.txt" })
                File.WriteAllText(Path.Combine(root, name), name);

            // Folders are listed before their contents, yet a/sub must still be gone afterwards.
            new RemoveFilesAction
            {
                Processor = new TestProcessor(),
                PathList = new List<FileSystemInfo>
                {
                    new DirectoryInfo(Path.Combine(root, "a")),
                    new FileInfo(Path.Combine(root, "a/1.txt")),
                    new DirectoryInfo(Path.Combine(root, "a/sub")),
                    new FileInfo(Path.Combine(root, "a/sub/3.txt")),
                }
            }.Do();

            Assert.False(File.Exists(Path.Combine(root, "a/1.txt")));
            Assert.False(Directory.Exists(Path.Combine(root, "a/sub")));
            // "a" still holds the unlisted 2.txt, so it stays
            Assert.True(File.Exists(Path.Combine(root, "a/2.txt")));
        }

        [Fact]
        public void LicencesAreSavedExtractedAndTheArchiveDeleted()
        {
            string root = Scratch.NewFolder();
            string zip = Scratch.Zip(root, "GallaNo.lic", "licence");
            string saveAs = Path.Combine(root, "Licenses");

            // The licence content is the zip's bytes, so the action saves an archive under
            // CustomSaveDir and unpacks it there.
            var action = new SetLicensesAction
            {
                Processor = new TestProcessor(),
                Licenses = new List<ILicense> { new License { Content = File.ReadAllBytes(zip) } },
                CustomSaveDir = saveAs
            };

            Assert.True(action.Do());
            Assert.Equal("licence", File.ReadAllText(Path.Combine(saveAs, "GallaNo.lic")));
            // Removing the saved archive may finish after Do returns, so the folder is polled up
            // to 50 times at 100 ms, five seconds in all, until one file remains.
            for (int i = 0; i < 50 && Directory.GetFiles(saveAs).Length > 1; i++)
                Thread.Sleep(100);
            // Only the unpacked licence file is left.
            Assert.Equal(new[] { "GallaNo.lic" }, Directory.GetFiles(saveAs).Select(Path.GetFileName));
        }

        [Fact]
        public void XmlImportCopiesTheMatchingSettingsFileOverTheInstalledOne()
        {
            string root = Scratch.NewFolder();
            File.WriteAllText(Path.Combine(root, "old.config"), "old settings");
            File.WriteAllText(Path.Combine(root, "new.config"), "new");
            // The import entry matches on the .config search text, which fits both the source and
            // the target file.
            var import = new XmlImportSettingsAction
            {
                SourceFiles = new List<FileSystemInfo> { new FileInfo(Path.Combine(root, "old.config")) },
                TargetFiles = new List<FileSystemInfo> { new FileInfo(Path.Combine(root, "new.config")) }
            };
            import.ImportList.Add(new XmlImportSettingsAction.XmlImportConf { ConfigSearch = ".config" });

            Assert.True(import.Do());

            // The target now holds the source file's content.
            Assert.Equal("old settings", File.ReadAllText(Path.Combine(root, "new.config")));
        }

        [Fact]
        public void ModuleSettingsTrimmingKeepsTheUserModulesAfterAnXmlDeclaration()
        {
            // The file lives in the user's roaming application data folder, so the test writes it
            // there and removes it in finally.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyneRex", "GallaNo", "2", "GallaNo", "ModulesSettings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><GallaNoModules><Category0 Name=\"Other\"><Item1>other.cm</Item1></Category0>" +
                                    "<Category1 Name=\"* User modules\"><Item1>mine.cm</Item1></Category1></GallaNoModules>");
            try
            {
                // The private trimming method is called on a fresh Instructions object.
                typeof(global::Instructions.Instructions).GetMethod("DeleteZLModuleDescriptions", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(new global::Instructions.Instructions(), null);

                string trimmed = File.ReadAllText(path);
                // The items of the category named * User modules survive and those of other
                // categories go, even with an XML declaration before the root element.
                Assert.Contains("<Item1>mine.cm</Item1>", trimmed);
                Assert.DoesNotContain("other.cm", trimmed);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void UninstallSettingsKeepUninstallAcrossSaveAndLoad()
        {
            string path = Path.Combine(Scratch.NewFolder(), "inst_host.config");
            // Save returns true on success; Uninstall and DefaultSelected must both come back
            // after Load.
            Assert.True(new InstHost.AppSettings { Uninstall = true, DefaultSelected = "GallaNo Demo" }.Save(path));

            var loaded = new InstHost.AppSettings();
            loaded.Load(path);

            Assert.True(loaded.Uninstall);
            Assert.Equal("GallaNo Demo", loaded.DefaultSelected);
        }
    }
}
