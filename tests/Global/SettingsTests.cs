/*
 * Exercises the settings layer end to end: SettingsDataStructure reading, writing and saving typed
 * values in a table file; GlobalSettings startup run inside a separate program folder; the
 * first-run marker files; editors bound to settings; and the -sp switch that moves
 * SettingsLocationManager's base folder. Tests that touch files work on private temp copies of the
 * shipped settings file. Tests that change the shared SettingsLocationManager.Instance restore its
 * base location in a finally block, so later tests see the old one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.XtraEditors;
using Global;
using Global.SettingsManager;
using Global.SettingsManager.Enums;
using Xunit;

namespace Tests.Global
{
    public class SettingsTests
    {
        /// <summary>
        /// Copies the shipped settings file to a temp file with a fresh GUID name, so each caller
        /// loads and overwrites its own copy. The source is found in the Settings folder beside the
        /// assembly that holds ProgramFolder. ToolsTests and WcfTests also load settings through
        /// it.
        /// </summary>
        internal static string CopyOfShipped()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".settings");
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ProgramFolder).Assembly.Location), "Settings", "globalsettings.settings"), file);
            return file;
        }

        [Fact]
        public void InitWithShippedFileCreatesLogAndTrashFoldersAndReturns()
        {
            var program = new ProgramFolder();
            string output;
            var code = program.Run("GlobalSettings.Init(); Console.Write(GlobalSettings.InstanceCommandTimeout + \" \" + Variables.UseDoEvents + \" \" + GlobalSettings.TrashFolder);", out output);

            Assert.Equal(0, code);
            // The in-memory trash folder is an absolute path under the program folder, while the
            // saved file keeps the relative form \Trash checked below.
            Assert.Equal("5 True " + program.Dir + "\\Trash", output);
            foreach (var folder in new[] { "Logs/GS/PM", "Logs/GS/ZP", "Trash" })
                Assert.True(Directory.Exists(Path.Combine(program.Dir, folder)), folder);

            var saved = new SettingsDataStructure();
            Assert.True(saved.LoadFromFile(Path.Combine(program.Dir, "Settings", "globalsettings.settings")));
            Assert.Equal("\\Trash", saved.ReadSetting("Instance", "Main", "CacheCookiePath"));
        }

        [Fact]
        public void InitWithoutSettingsFileKillsTheProgram()
        {
            string output;
            var code = new ProgramFolder(false).Run("GlobalSettings.Init(); Console.Write(\"returned\");", out output);
            // A nonzero exit code with no output means Init ends the process instead of returning
            // to the next statement.
            Assert.NotEqual(0, code);
            Assert.Equal("", output);
        }

        [Fact]
        public void SettingsOfEachKindAreWrittenSavedAndLoadedBack()
        {
            var file = CopyOfShipped();
            var sds = new SettingsDataStructure();
            Assert.True(sds.LoadFromFile(file));
            sds.WriteSetting("Main", "Sub", "Count", 42);
            sds.WriteSetting("Main", "Sub", "On", true);
            sds.WriteSetting("Main", "Sub", "Text", "hello");
            sds.WriteSetting("Main", "Sub", "List", new List<string> { "a", "b" });
            // Count and Mode are each written twice, and the second write replaces the row, even
            // when Mode changes from int to string. So eight writes over six keys leave six rows,
            // and the copied file itself contributes none.
            sds.WriteSetting("Main", "Sub", "Count", 43);
            sds.WriteSetting("Main", "Sub", "When", new DateTime(2020, 1, 2));
            sds.WriteSetting("Main", "Sub", "Mode", 5);
            sds.WriteSetting("Main", "Sub", "Mode", "fast");
            Assert.True(sds.SaveToFile(file));

            var loaded = new SettingsDataStructure();
            Assert.True(loaded.LoadFromFile(file));
            Assert.Equal(43, loaded.ReadSetting<int>("Main", "Sub", "Count"));
            Assert.True(loaded.ReadSetting<bool>("Main", "Sub", "On"));
            Assert.Equal("hello", loaded.ReadSetting("Main", "Sub", "Text"));
            // The list comes back through the overload that takes two extra arguments, and is cast
            // from object.
            Assert.Equal(new List<string> { "a", "b" }, (List<string>)loaded.ReadSetting("Main", "Sub", "List", true, null));
            Assert.Equal(new DateTime(2020, 1, 2), loaded.ReadSetting<DateTime>("Main", "Sub", "When"));
            Assert.Equal("fast", loaded.ReadSetting<string>("Main", "Sub", "Mode"));
            Assert.Equal(6, loaded.DataSource.Rows.Count);
        }

        [Fact]
        public void MissingSettingWithDefaultIsAddedToTheFileWithoutDefaultIsNull()
        {
            var file = CopyOfShipped();
            var sds = new SettingsDataStructure();
            sds.LoadFromFile(file);
            // Reading without a default yields null and adds no row. Reading with default 7
            // returns 7 and also writes it to the file without a SaveToFile call, which is why the
            // reload finds exactly one row.
            Assert.Null(sds.ReadSetting("Main", "Sub", "Absent"));
            Assert.Equal(7, sds.ReadSetting<int>("Main", "Sub", "Timeout", 7));

            var loaded = new SettingsDataStructure();
            loaded.LoadFromFile(file);
            Assert.Equal(1, loaded.DataSource.Rows.Count);
            Assert.Equal(7, loaded.ReadSetting<int>("Main", "Sub", "Timeout"));
        }

        [Fact]
        public void UnreadableFileIsRefused()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "not a table");
            // Content that does not parse as a settings table makes LoadFromFile return false
            // rather than throw.
            Assert.False(new SettingsDataStructure().LoadFromFile(file));
        }

        [Fact]
        public void DuplicateRowsMakeWriteFail()
        {
            var sds = new SettingsDataStructure();
            // Rows hold section, subsection, name, type name and value; two rows with the same key
            // make WriteSetting return false instead of picking one.
            sds.DataSource.Rows.Add("Main", "Sub", "Twice", "System.String", "1");
            sds.DataSource.Rows.Add("Main", "Sub", "Twice", "System.String", "2");
            Assert.False(sds.WriteSetting("Main", "Sub", "Twice", "3"));
        }

        [Fact]
        public void FirstRunIsReportedWhileTheMarkerIsMissing()
        {
            var program = new ProgramFolder();
            // The marker is named <name>_FirstRunMessageShowed in the Settings folder. A present
            // marker gives False; a missing one gives True and is created by the call.
            File.Create(Path.Combine(program.Dir, "Settings", "seen_FirstRunMessageShowed")).Dispose();
            string output;
            program.Run("Console.Write(FirstRunNotification.IsFirstRun(\"seen\") + \" \" + FirstRunNotification.IsFirstRun(\"new\"));", out output);

            Assert.Equal("False True", output);
            Assert.True(File.Exists(Path.Combine(program.Dir, "Settings", "new_FirstRunMessageShowed")));
        }

        [Fact]
        public void BoundEditorsShowTheSettingAndSaveTheirChanges()
        {
            var before = SettingsLocationManager.Instance.BaseLocation;
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Bound editors save to the file at the manager's current base location, so the test
            // points it at an empty temp folder.
            SettingsLocationManager.Instance.Init(dir);
            try
            {
                GlobalSettings.Load(CopyOfShipped());
                var check = new CheckEdit();
                var spin = new SpinEdit();
                GlobalSettings.Settings.Bind<bool>(check, "Ui", "Main", "Flag", true);
                GlobalSettings.Settings.Bind<int>(spin, "Ui", "Main", "Threads", 4);
                // Binding shows the default when the key is absent; SpinEdit.Value is decimal,
                // hence 4m.
                Assert.Equal(true, check.EditValue);
                Assert.Equal(4m, spin.Value);

                // Changing the editor values is enough to write them to globalsettings.settings
                // under the new location, with no explicit save.
                check.EditValue = false;
                spin.Value = 9;
                var saved = new SettingsDataStructure();
                Assert.True(saved.LoadFromFile(SettingsLocationManager.Instance.GetFilePath(SettingsType.Settings, "globalsettings.settings")));
                Assert.False(saved.ReadSetting<bool>("Ui", "Main", "Flag"));
                Assert.Equal(9, saved.ReadSetting<int>("Ui", "Main", "Threads"));
            }
            finally
            {
                SettingsLocationManager.Instance.Init(before);
            }
        }

        [Fact]
        public void SettingsLocationComesFromTheSpSwitch()
        {
            var before = SettingsLocationManager.Instance.BaseLocation;
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // Arguments without -sp, and -sp without a following value, both throw exactly
                // Exception.
                Assert.Throws<Exception>(() => SettingsLocationManager.InitFromCommandArguments(new[] { "-x" }));
                Assert.Throws<Exception>(() => SettingsLocationManager.InitFromCommandArguments(new[] { "-sp" }));
                // The switch matches case-insensitively; it and its value are removed, and the
                // remaining arguments keep their order.
                Assert.Equal(new[] { "/run", "x" }, SettingsLocationManager.InitFromCommandArguments(new[] { "/run", "-SP", dir, "x" }));
                Assert.Equal(dir, SettingsLocationManager.Instance.BaseLocation);
                // Files of the Data type resolve to a Data subfolder of the base location.
                File.WriteAllText(SettingsLocationManager.Instance.GetFilePath(SettingsType.Data, "a.txt"), "x");
                Assert.True(File.Exists(Path.Combine(dir, "Data", "a.txt")));
            }
            finally
            {
                SettingsLocationManager.Instance.Init(before);
            }
        }
    }
}
