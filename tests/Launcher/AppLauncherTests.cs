/*
 * Drives the launcher's startup code directly. Main and OnThreadException are private static
 * members of AppLauncher, so they are found and called through reflection, which wraps any
 * exception they throw in TargetInvocationException. The last test replays the startup sequence
 * step by step on a temporary settings folder, then restores the settings location and the
 * thread's culture whatever happens.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalleFen;
using Global;
using Global.SettingsManager;
using Global.SpecialForms;
using InstUniPacker;
using Launcher;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Tests.Launcher
{
    public class AppLauncherTests
    {
        [Fact]
        public void MainEndsInLicenceRefusal()
        {
            MethodInfo main = typeof(StartupTasks).Assembly.GetType("Launcher.AppLauncher")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);

            // With no arguments, Main is expected to end by throwing LicenseException, which
            // Invoke wraps.
            var ex = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new string[0] }));
            Assert.IsType<LicenseException>(ex.InnerException);
        }

        [Fact]
        public void UiThreadExceptionIsLoggedAndShown()
        {
            MethodInfo handler = typeof(StartupTasks).Assembly.GetType("Launcher.AppLauncher")
                .GetMethod("OnThreadException", BindingFlags.NonPublic | BindingFlags.Static);
            // A memory target with a message-only layout lets the test search the logged text; the
            // previous configuration goes back in finally so other tests keep their logging.
            var log = new MemoryTarget { Layout = "${message}" };
            LoggingConfiguration previous = LogManager.Configuration;
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(log);
            LogManager.Configuration = config;
            try
            {
                using (var boxes = new Tests.InstHostWizard.MessageBoxes())
                {
                    // The sender is null and the exception carries a known message, which must
                    // appear in the log, while Captions must end up with exactly one entry.
                    handler.Invoke(null, new object[] { null, new ThreadExceptionEventArgs(new InvalidOperationException("broken state")) });
                    Assert.Single(boxes.Captions);
                }
                Assert.Contains(log.Logs, line => line.Contains("broken state"));
            }
            finally
            {
                LogManager.Configuration = previous;
            }
        }

        [Fact]
        public void StartupBehindTheLicenceShowsTheMainWindow()
        {
            // The shipped global settings file is copied into a fresh temporary folder, so Init
            // can point at it without touching the real settings.
            string shipped = Path.Combine(Path.GetDirectoryName(typeof(NewMainForm).Assembly.Location), "Settings", Constants.settingglobalfile);
            string settingsBase = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(settingsBase, "Settings"));
            File.Copy(shipped, Path.Combine(settingsBase, "Settings", Constants.settingglobalfile));
            // The current base location and culture are saved first so finally can restore them.
            string baseLocation = SettingsLocationManager.Instance.BaseLocation;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                SettingsLocationManager.Instance.Init(settingsBase);
                StartupTasks.Run();
                DevExpress.UserSkins.OfficeSkins.Register();
                // The culture name comes from the string resources rather than being written here.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(ModuleRegistry.GetString(56866));
                Assert.Contains("<RSAKeyValue>", new RsaUniPacker((string)null).GenKeysPair());

                GlobalSettings.Init();
                Assert.NotNull(GlobalSettings.Settings);

                // The splash must be visible as soon as it is built and hidden once disposed.
                var splash = new Splash(ModuleRegistry.GetString(56970), true, default(Point));
                Assert.True(Splash.SplashForm.Visible);
                splash.Dispose();
                Assert.False(Splash.SplashForm.Visible);

                Splash.LoadingForm.Message = ModuleRegistry.GetString(57020);
                Splash.LoadingForm.Show();
                // DoEvents lets pending window messages run so that Visible reflects the shown
                // form.
                Application.DoEvents();
                Assert.True(Splash.LoadingForm.Visible);

                using (var mainForm = new NewMainForm())
                {
                    mainForm.Show();
                    Application.DoEvents();
                    Assert.True(mainForm.Visible);
                }
                Splash.LoadingForm.Hide();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                SettingsLocationManager.Instance.Init(baseLocation);
                // The temporary folder is deleted with all its contents after the location points
                // back at the old base.
                Directory.Delete(settingsBase, true);
            }
        }
    }
}
