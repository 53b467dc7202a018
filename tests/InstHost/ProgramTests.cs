/*
 * Calls two internal routines of the installer program directly and checks their results against
 * registry keys the tests write. The trial check is reached by reflection on a private static
 * method, and MessageBoxes answers any box either routine opens. Each test deletes the keys it
 * created in a finally block, so nothing carries over to other tests.
 */
using System;
using System.Reflection;
using InstHost;
using Microsoft.Win32;
using Xunit;

namespace Tests.InstHostWizard
{
    public class ProgramTests
    {
        private const string TrialKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AntiPlagiarism.NET";

        private static bool CheckTrialInstallDate(DateTime installDate)
        {
            // The date is stored in DateTime.ToBinary form.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialKey))
                key.SetValue("InstallDate", installDate.ToBinary());
            // Invoked with no arguments; the boxes it opens are answered Yes until the
            // MessageBoxes instance is disposed.
            using (new MessageBoxes())
                return (bool)typeof(Program).GetMethod("CheckTrialInstallDate", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        private static object InstallDate()
        {
            // Null both when the key is missing and when it has no InstallDate value.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TrialKey))
                return key == null ? null : key.GetValue("InstallDate");
        }

        [Fact]
        public void TrialCheckRefusesAnInstallDateAfterBootAndDeletesAnEarlierOne()
        {
            try
            {
                // A date of now passes and the stored value is kept.
                Assert.True(CheckTrialInstallDate(DateTime.Now));
                Assert.NotNull(InstallDate());

                // Environment.TickCount is the milliseconds since the system started, so
                // subtracting it from now gives the boot time; one more hour back puts the date
                // before boot, which fails and deletes the stored value.
                Assert.False(CheckTrialInstallDate(DateTime.Now.AddMilliseconds(-Environment.TickCount).AddHours(-1)));
                Assert.Null(InstallDate());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(TrialKey, false);
            }
        }

        [Fact]
        public void ActivationIsRefusedByTheLicenceServerAndEndsFalse()
        {
            // Sets up a registered product, a sale id for it and stored sign-in values, so the
            // activation can run as far as the sign-in.
            const string product = @"Software\CyneRex\RU\GallaNo Demo\2.6.2.0";
            const string sale = @"Software\RU\GallaNo Demo\2.6.2.0";
            const string credentials = @"SOFTWARE\CyneRex\RU\GallaNo Demo";
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(product))
                {
                    key.SetValue("Version", "2.6.2.0");
                    key.SetValue("Locale", "RU");
                    key.SetValue("BuildDate", new DateTime(2017, 1, 27).ToBinary().ToString());
                    key.SetValue("InstallDir", "/nonexistent");
                }
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(sale))
                    key.SetValue("RelatedSaleID", "1");
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(credentials))
                {
                    key.SetValue("login", "someone@example.org");
                    key.SetValue("passwordHash", "0123456789abcdef");
                }

                using (var boxes = new MessageBoxes())
                {
                    Assert.False(HelperActions.ActivateHardwareAndReloadLicenses("RU", "GallaNo Demo", "2.6.2.0"));
                    // Exactly one box appears, captioned Get Auth Credentials, and the call
                    // returns false.
                    Assert.Equal(new[] { "Get Auth Credentials" }, boxes.Captions);
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\RU", false);
                Registry.CurrentUser.DeleteSubKeyTree(credentials, false);
            }
        }
    }
}
