/*
 * Checks that creating a desktop shortcut writes the link file and adds it to the product's
 * registration. The product is registered first, and the test expects GetFileListAction to read
 * the shortcut back from that registration; the link and the registration are removed at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InstInterface;
using InstInterface.InstallerActions;
using Xunit;

namespace Tests.Installer
{
    public class ShortcutTests
    {
        [Fact]
        public void DesktopShortcutFileIsWrittenAndRegistered()
        {
            string root = Scratch.NewFolder();
            var processor = new TestProcessor { InstallPath = root };
            var recipe = new global::Instructions.Instructions { InstructionProcessor = processor };
            Assert.True(new RegisterProductAction { Processor = processor, Product = recipe }.Do());
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // CreateDirectory does nothing when the desktop folder already exists and makes it
            // when it does not.
            Directory.CreateDirectory(desktop);
            string target = Path.Combine(root, "Progs", "GallaNo.exe");

            ProductShortcut.CreateShortcuts(recipe, processor, new List<ProductShortcut>
            {
                new ProductShortcut { Destination = ShortcutDestinationEnum.Desktop, Name = "GallaNo Tests", TargetPath = target, IconLocation = target }
            });

            string link = Path.Combine(desktop, "GallaNo Tests.lnk");
            // The link is read as text lines of key=value, the form the test expects the shortcut
            // writer to produce.
            string[] lines = File.ReadAllLines(link);
            Assert.Contains("TargetPath=" + target, lines);
            // The working directory is expected to be the target's own folder, here root\Progs.
            Assert.Contains("WorkingDirectory=" + Path.GetDirectoryName(target), lines);
            Assert.Contains("IconLocation=" + target, lines);
            var list = new GetFileListAction { Processor = processor, Product = recipe };
            Assert.True(list.Do());
            Assert.Contains(list.PathList, f => f.Name == "GallaNo Tests.lnk");

            File.Delete(link);
            new UnregisterProductAction { Processor = processor, Product = recipe }.Do();
        }
    }
}
