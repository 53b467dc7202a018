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
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialKey))
                key.SetValue("InstallDate", installDate.ToBinary());
            using (new MessageBoxes())
                return (bool)typeof(Program).GetMethod("CheckTrialInstallDate", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        private static object InstallDate()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TrialKey))
                return key == null ? null : key.GetValue("InstallDate");
        }

        [Fact]
        public void TrialCheckRefusesAnInstallDateAfterBootAndDeletesAnEarlierOne()
        {
            try
            {
                Assert.True(CheckTrialInstallDate(DateTime.Now));
                Assert.NotNull(InstallDate());

                Assert.False(CheckTrialInstallDate(DateTime.Now.AddMilliseconds(-Environment.TickCount).AddHours(-1)));
                Assert.Null(InstallDate());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(TrialKey, false);
            }
        }
    }
}
