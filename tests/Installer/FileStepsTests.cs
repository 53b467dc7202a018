using System.Collections.Generic;
using System.IO;
using System.Threading;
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
            string target = root + "\\product";

            Assert.True(new ExtractFilesAction { Processor = new TestProcessor(), ArchivePath = zip, TargetDir = target }.Do());

            Assert.Equal("exe", File.ReadAllText(Path.Combine(root, "product/Progs/GallaNo.exe")));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "product/readme.txt")));
        }

        [Fact]
        public void ExtractRefusesAnEntryOutsideTheTargetFolder()
        {
            string root = Scratch.NewFolder();
            string zip = Scratch.Zip(root, "ok.txt", "ok", "../outside.txt", "evil");
            var processor = new TestProcessor();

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

            var action = new SetLicensesAction
            {
                Processor = new TestProcessor(),
                Licenses = new List<ILicense> { new License { Content = File.ReadAllBytes(zip) } },
                CustomSaveDir = saveAs
            };

            Assert.True(action.Do());
            Assert.Equal("licence", File.ReadAllText(Path.Combine(root, "GallaNo.lic")));
            for (int i = 0; i < 50 && File.Exists(saveAs); i++)
                Thread.Sleep(100);
            Assert.False(File.Exists(saveAs));
        }

        [Fact]
        public void UninstallSettingsKeepUninstallAcrossSaveAndLoad()
        {
            string path = Path.Combine(Scratch.NewFolder(), "inst_host.config");
            Assert.True(new InstHost.AppSettings { Uninstall = true, DefaultSelected = "GallaNo Demo" }.Save(path));

            var loaded = new InstHost.AppSettings();
            loaded.Load(path);

            Assert.True(loaded.Uninstall);
            Assert.Equal("GallaNo Demo", loaded.DefaultSelected);
        }
    }
}
