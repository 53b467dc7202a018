/*
 * Checks three separate paths of the installer: commands sent through InstallerService reaching a
 * live wizard, a state coder inside the program assembly reached by reflection, and the program
 * started alone from an empty folder. The first test also checks that a closed wizard leaves no
 * handler on the service pointing at a disposed control.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InstHost;
using InstInterface;
using SupportLib.Services;
using Xunit;

namespace Tests.InstHostWizard
{
    public class ServiceAndResolverTests
    {
        [Fact]
        public void PipeCommandsReachTheWizardsHandlers()
        {
            using (var w = new WizardDriver())
            {
                // The command goes through the service's static handler list; pumping gives the
                // wizard form time to act on it before the page is checked.
                InstallerService.Instance.ExecuteCommand("Next");
                w.Pump(300);
                Assert.True(w.At("productListPage"));

                var list = w.Get<ProductListControl>("productListControl");
                // Clears any selection first, so finding the product selected afterwards is due to
                // ChooseAllProducts.
                w.GetOf<DevExpress.XtraEditors.ListBoxControl>(list, "lbProducts").SelectedIndex = -1;
                list.ProductsSelected.Clear();
                InstallerService.Instance.ExecuteCommand("ChooseAllProducts");
                w.Pump(300);
                Assert.Contains(w.Get<IProductInstallInstruction>("loadedProduct"), list.ProductsSelected);

                // Finish ends on the completion page after a box captioned Setup was answered Yes.
                InstallerService.Instance.ExecuteCommand("Finish");
                Assert.True(w.WaitFor(() => w.At("completionPage"), 10));
                Assert.Contains("Setup", w.Boxes);
            }

            // OnCommand is a private static event field; after the driver disposed the form, no
            // remaining handler may target a disposed control, and a null field means there are no
            // handlers at all.
            var handlers = (Delegate)typeof(InstallerService).GetField("OnCommand", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(handlers == null ? new Delegate[0] : handlers.GetInvocationList(), d => d.Target is Control && ((Control)d.Target).IsDisposed);
        }

        [Fact]
        public void CoderStateAfterShortAndLongRepeats()
        {
            // The plus sign is the reflection syntax for a nested type.
            Type machine = typeof(Program).Assembly.GetType("StateModel.StateHelper+StateMachine");
            object coder = Activator.CreateInstance(machine);
            machine.GetMethod("SetStateAfterShortRep").Invoke(coder, null);
            Assert.Equal(9u, machine.GetField("state").GetValue(coder));
            // Reset comes between the calls, so the second state is set from the same starting
            // point as the first.
            machine.GetMethod("Reset").Invoke(coder, null);
            machine.GetMethod("SetStateAfterLongRep").Invoke(coder, null);
            Assert.Equal(8u, machine.GetField("state").GetValue(coder));
        }

        [Fact]
        public void InstallerAloneInAnEmptyFolderStartsFromItsOwnAssemblies()
        {
            // Only the installer executable is copied into an empty temporary folder and started
            // under mono with the /noadd argument.
            string folder = Path.Combine(Path.GetTempPath(), "insthost-alone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string exe = Path.Combine(folder, "InstHost.exe");
            File.Copy(typeof(Program).Assembly.Location, exe);
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" /noadd") { WorkingDirectory = folder, UseShellExecute = false };
            using (Process installer = Process.Start(start))
            {
                try
                {
                    string log = Path.Combine(folder, "MSIInstaller.log");
                    DateTime end = DateTime.Now.AddSeconds(60);
                    // Polls every 200 ms for up to 60 seconds until the installer's log in the
                    // working folder reports the product found.
                    while (DateTime.Now < end && !(File.Exists(log) && File.ReadAllText(log).Contains("Found GallaNo Demo")))
                        Thread.Sleep(200);
                    Assert.Contains("Found GallaNo Demo", File.ReadAllText(log));
                    // The installer is still running and has written no assembly files into the
                    // folder, so it loaded what it needed from inside itself.
                    Assert.False(installer.HasExited);
                    Assert.Empty(Directory.GetFiles(folder, "*.dll"));

                    Assembly self = typeof(Program).Assembly;
                    object carried = self.GetType("InstHost.EmbeddedAssemblies").GetMethod("Find").Invoke(null, new object[] { "InstResources" });
                    // Checks the same path in this process: the embedded InstResources bytes are
                    // found, decoded and loaded from memory, which is why the loaded assembly has
                    // an empty Location.
                    Assembly resources = Assembly.Load((byte[])self.GetType("InstHost.AssemblyDecoder").GetMethod("Decode").Invoke(null, new[] { carried }));
                    Assert.Equal("", resources.Location);
                    // The resources assembly must carry a non-empty Product.pack stream.
                    using (var pack = (Stream)resources.GetType("InstResources.ResourcesProvider").GetMethod("GetStream").Invoke(null, new object[] { "Product.pack" }))
                        Assert.True(pack.Length > 0);
                }
                finally
                {
                    // Kills the installer if it is still running and waits for it to exit before
                    // deleting the folder that holds its executable and log.
                    if (!installer.HasExited)
                        installer.Kill();
                    installer.WaitForExit();
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
