/*
 * Checks Global's helpers that write the Windows registry: Proxifier rule settings, Internet
 * Explorer browser emulation, file associations under HKEY_CLASSES_ROOT, the Windows Error
 * Reporting dialog switch and the internet connection check. Tests create the keys they need and
 * remove them in finally blocks. Two of them note whether a key already existed and delete it only
 * if they made it. One test also watches the static InternalError.ErrorPutted event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CyneRex.LogLibrary;
using Global;
using Global.FileRegistration;
using IeVersion = Global.IE.Version;
using Global.Proxifier;
using Microsoft.Win32;
using Xunit;

namespace Tests.Global
{
    public class RegistryToolsTests
    {
        [Fact]
        public void ProxifierRulesAreSwitchedToNonexclusive()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Initex\Proxifier\Settings"))
                key.SetValue("NonexclusiveManualRules", 0, RegistryValueKind.DWord);
            try
            {
                ProxifierHelper.UpdateSettings();
                using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Initex\Proxifier\Settings"))
                    Assert.Equal(1, key.GetValue("NonexclusiveManualRules"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Initex");
            }
            // Once the key tree is gone, UpdateSettings must leave it absent rather than create
            // it.
            ProxifierHelper.UpdateSettings();
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Initex"));
        }

        [Fact]
        public void BrowserEmulationIsSetForEveryProgramOfTheFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "app.exe"), "");
            const string featureControl = @"Software\Microsoft\Internet Explorer\Main\FeatureControl";
            var existed = Registry.CurrentUser.OpenSubKey(featureControl) != null;
            // ForceFeaturesToCurrentVersion needs an existing FeatureControl key to write under.
            // It is created here and removed afterwards only if it was not there before.
            Registry.CurrentUser.CreateSubKey(featureControl).Close();
            try
            {
                var version = IeVersion.GetIeVersion();
                IeVersion.ForceFeaturesToCurrentVersion(dir);
                using (var key = Registry.CurrentUser.OpenSubKey(featureControl + @"\FEATURE_BROWSER_EMULATION"))
                {
                    // The value is written under both the file name and the name without .exe.
                    // Here it is tied to whatever major version this machine reports, while the
                    // test below expects 11001 for version 11, not 11 times 1111.
                    Assert.Equal(IeVersion.IeMajorVersion * 1111, key.GetValue("app.exe"));
                    Assert.Equal(IeVersion.IeMajorVersion * 1111, key.GetValue("app"));
                }
                Assert.Equal(int.Parse(version.Split('.')[0]), IeVersion.IeMajorVersion);
            }
            finally
            {
                if (!existed) Registry.CurrentUser.DeleteSubKeyTree(featureControl);
            }
        }

        [Fact]
        public void BrowserTenAndLaterIsReadFromSvcVersion()
        {
            const string ie = @"Software\Microsoft\Internet Explorer";
            const string featureControl = @"Software\Microsoft\Internet Explorer\Main\FeatureControl";
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "app.exe"), "");
            // The test requires that no Internet Explorer key exists in HKEY_LOCAL_MACHINE, so the
            // unconditional delete in finally cannot remove a real one.
            Assert.Null(Registry.LocalMachine.OpenSubKey(ie));
            Registry.CurrentUser.CreateSubKey(featureControl).Close();
            using (var key = Registry.LocalMachine.CreateSubKey(ie))
            {
                key.SetValue("Version", "9.11.9600.17843");
                // Version and svcVersion disagree; the reads below take svcVersion, whose major
                // part 11 becomes IeMajorVersion.
                key.SetValue("svcVersion", "11.0.9600.17843");
            }
            try
            {
                Assert.Equal("11.0.9600.17843", IeVersion.GetIeVersion());
                Assert.Equal(11, IeVersion.IeMajorVersion);
                IeVersion.ForceFeaturesToCurrentVersion(dir);
                using (var key = Registry.CurrentUser.OpenSubKey(featureControl + @"\FEATURE_BROWSER_EMULATION"))
                    Assert.Equal(11001, key.GetValue("app.exe"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(featureControl);
                Registry.LocalMachine.DeleteSubKeyTree(ie);
            }
        }

        [Fact]
        public void FileAssociationKeysAreWrittenAndRemoved()
        {
            var extension = ".g" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var progId = "GlobalTests" + extension;
            FileRegistrationHelper.Associate(extension, progId, "Test document", null, null);
            using (var key = Registry.ClassesRoot.OpenSubKey(extension))
                Assert.Equal(progId, key.GetValue(""));
            using (var key = Registry.ClassesRoot.OpenSubKey(progId))
                Assert.Equal("Test document", key.GetValue(""));

            // Deassociate gets only the extension, yet the ProgID key must go too.
            FileRegistrationHelper.Deassociate(extension);
            Assert.Null(Registry.ClassesRoot.OpenSubKey(extension));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(progId));
        }

        [Fact]
        public void ErrorReportingDialogIsSwitchedOffAndOn()
        {
            const string wer = @"Software\Microsoft\Windows\Windows Error Reporting";
            var existed = Registry.CurrentUser.OpenSubKey(wer) != null;
            Registry.CurrentUser.CreateSubKey(wer).Close();
            var errors = new List<string>();
            Action<InternalErrorStruct> handler = e => errors.Add(e.ErrorWay);
            InternalError.ErrorPutted += handler;
            try
            {
                ErrorReporting.DisableErrorReporting(new List<string>());
                using (var key = Registry.CurrentUser.OpenSubKey(wer))
                    Assert.Equal(1, key.GetValue("DontShowUI"));
                ErrorReporting.EnableErrorReporting();
                // A nonempty program list leaves DontShowUI at 0 after EnableErrorReporting, while
                // an empty list set it to 1.
                ErrorReporting.DisableErrorReporting(new List<string> { "app.exe" });
                using (var key = Registry.CurrentUser.OpenSubKey(wer))
                    Assert.Equal(0, key.GetValue("DontShowUI"));
                // Across the three calls exactly one log entry is raised, with ErrorWay "Disable
                // error report".
                Assert.Equal(new[] { "Disable error report" }, errors);
            }
            finally
            {
                InternalError.ErrorPutted -= handler;
                if (!existed) Registry.CurrentUser.DeleteSubKeyTree(wer);
            }
        }

        [Fact]
        public void InternetStateCountsAsUpWhereTheSystemCannotTell()
        {
            // The shipped settings are loaded so the CheckConnectivity setting written below
            // starts from the shipped value.
            GlobalSettings.Load(SettingsTests.CopyOfShipped());
            int flags;
            Assert.True(InternetConnectionState.ValidateInternetConnection(out flags));
            // With CheckConnectivity turned off, the check still reports the connection as up and
            // returns 0 in the flags out value.
            GlobalSettings.Settings.WriteSetting("ZenvalorPoster", "Main", "CheckConnectivity", false);
            Assert.True(InternetConnectionState.ValidateInternetConnection(out flags));
            Assert.Equal(0, flags);
        }
    }
}
