/*
 * Runs the real installer wizard end to end on the test thread through WizardDriver, then checks
 * what it left on disk and in the current user's registry. Each test presses Next through the
 * pages in a fixed order and waits wherever a page moves on by itself after background work. The
 * constructor and Dispose clear the product's registry keys, and Dispose also deletes the
 * temporary target folder, so each test starts unregistered and leaves nothing behind. The
 * uninstall test changes the shared AppSettings.Instance and resets it in a finally block, so
 * later wizards start as installs again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using InstHost;
using InstInterface;
using Microsoft.Win32;
using Xunit;

namespace Tests.InstHostWizard
{
    public class InstallWizardTests : IDisposable
    {
        /// <summary>
        /// A fresh folder under the temp path for each test instance, so runs do not share install
        /// output.
        /// </summary>
        private readonly string target = Path.Combine(Path.GetTempPath(), "insthost-" + Guid.NewGuid().ToString("N"));

        public InstallWizardTests()
        {
            Program.NoAddSoftware = true;
            // The shortcut check reads the desktop folder, so it is created up front in case the
            // environment has none.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // Clearing the keys first means a registration left by an earlier aborted run cannot
            // turn the install into an update or make IsRegistered true before anything is
            // installed.
            Unregister();
        }

        public void Dispose()
        {
            Unregister();
            if (Directory.Exists(target))
                Directory.Delete(target, true);
        }

        private static void Unregister()
        {
            // Passing false makes a missing key a no-op instead of an exception, so both calls
            // work whether or not anything was registered.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\CyneRex\RU\GallaNo Demo", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\GallaNo Demo:RU (2.6.2.0)", false);
        }

        private static bool IsRegistered()
        {
            ProductDescription installed;
            List<ProductDescription> others;
            // Only the boolean result matters here; the installed and other product descriptions
            // are discarded.
            return global::SupportLib.Utils.CheckProductRegistration("CyneRex", "RU", "GallaNo Demo", "2.6.2.0", out installed, out others);
        }

        /// <summary>
        /// Next, terms, requirements and folder pages up to the start of the install.
        /// </summary>
        private static void WalkToInstall(WizardDriver w, string folder)
        {
            WalkToFolder(w, folder);
            w.Next();
        }

        private static void WalkToFolder(WizardDriver w, string folder)
        {
            // Asserts the page order: welcome, product list, terms, then the folder page after the
            // requirements check.
            Assert.True(w.At("welcomePage"));
            w.Next();
            Assert.True(w.At("productListPage"));
            w.Next();
            Assert.True(w.At("termsPage"));
            // Next stays disabled on the terms page until the agreement is set, and turns on as
            // soon as it is.
            Assert.False(w.Page.AllowNext);
            w.Get<TermsOfServicesControl>("termsOfServicesControl").IsAgree = true;
            Assert.True(w.Page.AllowNext);
            w.Next();
            // The requirements check runs after the terms page and moves on by itself, so the test
            // waits instead of pressing Next again.
            Assert.True(w.WaitFor(() => w.At("choosePathPage")), "the requirements check did not lead to the folder page");
            // Setting the path only fills the field; callers press Next themselves, or use
            // WalkToInstall, to start the install.
            w.Get<ChoosePathControl>("choosePathControl").UserSelectedInstallPath = folder;
        }

        [Fact]
        public void NextThroughTheWizardInstallsTheProduct()
        {
            using (var w = new WizardDriver())
            {
                // The wizard shows the shortcuts page only after the install work, so the test
                // waits for it with the default timeout.
                WalkToInstall(w, target);
                Assert.True(w.WaitFor(() => w.At("shortcutsPage")), "the install did not reach the shortcuts page");
                w.Next();
                Assert.True(w.At("runAfterPage"));
                // Unticking the run box keeps the finish step from launching the installed program
                // during the test.
                w.GetOf<CheckEdit>(w.Get<RunAfterControl>("runAfterControl"), "chkRun").Checked = false;
                w.Next();
                Assert.True(w.At("completionPage"));
                // Boxes records each modal box the driver answered, so an empty list means this
                // path opened none.
                Assert.Empty(w.Boxes);

                var requirements = w.Get<RequirementsControl>("requirementsControl");
                // Feeds the requirements grid one item and reads it back through the grid view,
                // checking that the column held in the field Red shows the item's first argument.
                w.GetOf<GridControl>(requirements, "gridRequirements").DataSource = new List<RequirementsControl.GridItem> { new RequirementsControl.GridItem("Microsoft .NET Framework 4.8", "0") };
                Assert.Equal("Microsoft .NET Framework 4.8", w.GetOf<GridView>(requirements, "gridView1").GetRowCellValue(0, w.GetOf<GridColumn>(requirements, "Red")));
            }

            // Assert.Single both finds the installed program anywhere under the target and fails
            // if more than one copy was written.
            string program = Assert.Single(Directory.GetFiles(target, "GallaNo.exe", SearchOption.AllDirectories));
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The shortcut is read as text lines; backslashes in its TargetPath line become
            // forward slashes before it is compared with the path found on disk.
            Assert.Contains(File.ReadAllLines(Path.Combine(desktop, "GallaNo 2 Demo RU 2.6.2.0.lnk")), line => line.Replace('\\', '/') == "TargetPath=" + program);
            Assert.True(IsRegistered());
            // The uninstaller sits under the target in locale, product and version folders, in a
            // folder named Uninstall.
            string uninstaller = Path.Combine(target, "RU", "GallaNo Demo", "2.6.2.0", "Uninstall", "Uninstall.exe");
            Assert.True(File.Exists(uninstaller));
            // The uninstall entry's command must begin with the quoted uninstaller path followed
            // by a space, so arguments can follow it.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\GallaNo Demo:RU (2.6.2.0)"))
                Assert.StartsWith("\"" + uninstaller + "\" ", ((string)key.GetValue("UninstallString")).Replace('\\', '/'));
            string config = Assert.Single(Directory.GetFiles(target, "inst_host.config", SearchOption.AllDirectories));
            // The settings file lands next to the uninstaller; with Uninstall set, loading it is
            // what starts a later wizard in uninstall mode, as the uninstaller test does.
            Assert.Equal(Path.Combine(target, "RU", "GallaNo Demo", "2.6.2.0", "Uninstall", "inst_host.config"), config);
            var settings = new AppSettings();
            settings.Load(config);
            Assert.True(settings.Uninstall);
        }

        [Fact]
        public void ProductTestThatCannotStartTheProgramEndsOnTheCompletionPage()
        {
            using (var w = new WizardDriver())
            {
                WalkToInstall(w, target);
                Assert.True(w.WaitFor(() => w.At("shortcutsPage")), "the install did not reach the shortcuts page");
                // With this custom parameter on the current product, Next from the shortcuts page
                // leads to the product test page instead of the run-after page seen in the first
                // test.
                w.Get<IProductInstallInstruction>("currentProduct").AddCustomParam("createLogOnUninstall", "True");
                w.Next();
                Assert.True(w.At("testInstalledPage"));
                // Pressing the test button tries to start the installed program; the test allows
                // 30 seconds for the failure to bring up the completion page.
                w.GetOf<SimpleButton>(w.Get<TestInstalledSoftwareControl>("testInstalledSoftwareControl"), "btnTest").PerformClick();
                Assert.True(w.WaitFor(() => w.At("completionPage"), 30), "the failed product test did not end on the completion page");
                Assert.Contains("", w.Boxes);
            }
        }

        [Fact]
        public void FailingStepRollsBackTheCompletedOnes()
        {
            // A plain file named RU takes the place of the folder the install creates under the
            // target, so a step fails after others have already completed.
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "RU"), "a file where the product folder goes");
            using (var w = new WizardDriver())
            {
                WalkToInstall(w, target);
                Assert.True(w.WaitFor(() => w.At("completionPage")), "the failed install did not end on the completion page");
                // The failure is reported in a box captioned Warning, and the installed products
                // list stays empty because the finished steps were undone.
                Assert.Contains("Warning", w.Boxes);
                Assert.Empty(w.Get<List<IProductInstallInstruction>>("installedProducts"));
            }

            // Rolling back also takes away the registration, so the product is not found
            // afterwards.
            Assert.False(IsRegistered());
        }

        [Fact]
        public void CancelDuringTheInstallAbortsIt()
        {
            // The install worker logs before each step under the installer log's lock; while this
            // (UI) thread holds it, the worker waits before its first step, so the abort reaches
            // the extraction, which checks it.
            object logLock = typeof(Logger).GetField("_lockThread", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            using (var w = new WizardDriver())
            {
                WalkToFolder(w, target);
                lock (logLock)
                {
                    // Next starts the install, whose worker now waits on the lock held here.
                    w.Next();
                    Assert.True(w.At("filesOperationsPage"));
                    // Cancel is pressed while the worker still waits, so the abort is in place
                    // before the extraction begins.
                    w.Click("CancelButton");
                }
                // The cancel went through a box captioned Setup, answered Yes by the driver, and
                // the form is marked as aborted by the user.
                Assert.True(w.Form.IsAbortedByUser);
                Assert.Contains("Setup", w.Boxes);
                // Leaving the lock lets the worker go on; it meets the abort, and the wizard ends
                // on the completion page with nothing installed or registered.
                Assert.True(w.WaitFor(() => w.At("completionPage")), "the aborted install did not end on the completion page");
                Assert.Empty(w.Get<List<IProductInstallInstruction>>("installedProducts"));
            }

            Assert.False(IsRegistered());
        }

        [Fact]
        public void UninstallerWizardRemovesTheInstalledProduct()
        {
            using (var w = new WizardDriver())
            {
                // Disposing the driver at the shortcuts page closes the wizard with the product
                // installed and registered.
                WalkToInstall(w, target);
                Assert.True(w.WaitFor(() => w.At("shortcutsPage")), "the install did not reach the shortcuts page");
            }
            string program = Assert.Single(Directory.GetFiles(target, "GallaNo.exe", SearchOption.AllDirectories));
            string config = Assert.Single(Directory.GetFiles(target, "inst_host.config", SearchOption.AllDirectories));
            // A file the installer never wrote is put beside the program; with program files
            // chosen for removal, the whole version folder must still go.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(program), "written-by-the-product.log"), "");

            // Loading the installed settings into the shared instance sets Uninstall, which makes
            // the next wizard start in uninstall mode.
            AppSettings.Instance.Load(config);
            try
            {
                Assert.True(AppSettings.Instance.Uninstall);
                using (var w = new WizardDriver())
                {
                    w.Next();
                    Assert.True(w.At("productListPage"));
                    // The loaded product is marked for uninstall rather than install.
                    Assert.Equal(ProductInstructionStatusEnum.Uninstall, w.Get<IProductInstallInstruction>("loadedProduct").Status);
                    w.Next();
                    Assert.True(w.At("uninstallDetailsPage"));
                    // Asks for the program files to be removed too; the folder checks after the
                    // wizard depend on it.
                    w.Get<UninstalDetailsControl>("uninstallDetailsControl").ProgramFiles = true;
                    w.Next();
                    Assert.True(w.WaitFor(() => w.At("completionPage")), "the uninstall did not reach the completion page");
                    // installedProducts holds the one product the wizard processed.
                    Assert.Single(w.Get<List<IProductInstallInstruction>>("installedProducts"));
                }
            }
            finally
            {
                // AppSettings.Instance is shared by every wizard in the process, so the flag is
                // reset even when an assertion fails, and later tests run as installs.
                AppSettings.Instance.Uninstall = false;
            }

            Assert.False(File.Exists(program));
            Assert.False(Directory.Exists(Path.Combine(target, "RU", "GallaNo Demo", "2.6.2.0")));
            Assert.False(IsRegistered());
        }

        [Fact]
        public void UpdateOverAnOlderRegistrationInstallsThenRemovesTheOldVersion()
        {
            // Fakes an older version: a folder with one file, plus a registry entry whose Files
            // subkey lists that file with an empty value and its folder with the value Dir.
            string oldDir = Path.Combine(target, "RU", "GallaNo Demo", "2.6.1.0");
            string oldFile = Path.Combine(oldDir, "old.txt");
            Directory.CreateDirectory(oldDir);
            File.WriteAllText(oldFile, "2.6.1.0");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\CyneRex\RU\GallaNo Demo\2.6.1.0"))
            {
                key.SetValue("Version", "2.6.1.0");
                key.SetValue("Locale", "RU");
                key.SetValue("BuildDate", new DateTime(2016, 6, 1).ToBinary().ToString());
                // InstallDir points at the fake folder under the same target, written with
                // backslashes.
                key.SetValue("InstallDir", target + @"\RU\GallaNo Demo\2.6.1.0");
                using (RegistryKey files = key.CreateSubKey("Files"))
                {
                    files.SetValue(oldFile, "");
                    files.SetValue(oldDir, "Dir");
                }
            }

            using (var w = new WizardDriver())
            {
                w.Next();
                Assert.True(w.At("productListPage"));
                IProductInstallInstruction product = w.Get<IProductInstallInstruction>("loadedProduct");
                // The registered older version makes the loaded product an update of it.
                Assert.Equal(ProductInstructionStatusEnum.Update, product.Status);
                Assert.Equal("2.6.1.0", product.UpdatedProduct.Version);
                // From the product list, Next raises a box captioned Really download?, answered
                // Yes by the driver, before the terms are agreed.
                w.Next();
                Assert.Contains("Really download?", w.Boxes);
                w.Get<TermsOfServicesControl>("termsOfServicesControl").IsAgree = true;
                // On this path one Next after the terms is enough to reach the shortcuts page,
                // with no folder to choose.
                w.Next();
                Assert.True(w.WaitFor(() => w.At("shortcutsPage")), "the update did not reach the shortcuts page");
            }

            // The new version is installed beside the old one under the target, and the old
            // version's listed file and registry key are then gone.
            Assert.Single(Directory.GetFiles(Path.Combine(target, "RU", "GallaNo Demo", "2.6.2.0"), "GallaNo.exe", SearchOption.AllDirectories));
            Assert.False(File.Exists(oldFile));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\CyneRex\RU\GallaNo Demo\2.6.1.0"));
            Assert.True(IsRegistered());
        }
    }
}
