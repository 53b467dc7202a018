/*
 * Holds the process-wide settings in one static SettingsDataStructure and exposes it through
 * Settings, which loads it on first use. Init loads the file, creates the log and trash folders,
 * configures InternalError from the Log settings, and copies the Instance flags into Variables. A
 * missing settings file, or a failed lazy load, ends the process. TrashFolder and
 * InstanceCommandTimeout read stored values and, when a value is absent, write a default and save
 * the file. FirstRunNotification detects a program's first run by creating a marker file in the
 * settings location.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Global.SettingsManager;
using Global.SettingsManager.Enums;
using NLog;
using CyneRex.LogLibrary;

namespace Global
{
    public static class FirstRunNotification
    {
        /// <summary>
        /// Once true, IsFirstRun returns true for every later call in this process, whatever
        /// program name is passed, not only for the call that created the marker.
        /// </summary>
        private static bool isFirstRun;

        public static bool IsFirstRun(string program)
        {
            if (isFirstRun)
                return true;

            var fileName = SettingsLocationManager.Instance.GetFilePath(SettingsType.Settings, program + "_FirstRunMessageShowed");

            // Any failure while checking or creating the marker is swallowed and reported as not a
            // first run.
            try
            {
                if (!File.Exists(fileName))
                {
                    using (File.Create(fileName))
                    {
                    }
                    isFirstRun = true;
                    return true;
                }
            }
            catch{}
            return false;
        }
    }

    public static class GlobalSettings
    {
        static readonly Logger Log = LogManager.GetCurrentClassLogger();

        static SettingsDataStructure _sds;

        public static void Init(string fileName)
        {
            // The missing file is logged with the current stack, and then the process is killed.
            if (!File.Exists(fileName))
            {
                var trace = new System.Diagnostics.StackTrace();
                Log.Fatal("Global Settings: no such file \"{0}\". Stack: {1}", fileName, trace);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            _sds = new SettingsDataStructure();
            _sds.LoadFromFile(fileName);

            // The order depends on _sds being assigned first: InitInternal reads TrashFolder,
            // which reads Settings and would otherwise call Init again.
            InitInternal();
            InitLog();
            InitInstanceFlags();
        }

		public static void Init()
		{
			Init (SettingsLocationManager.Instance.GetFilePath (SettingsType.Settings, Constants.settingglobalfile));
		}

        

        private static void InitLog()
        {
            // MaxLiveTime defaults to 2 and MaxCountForGuid to 300 when absent. Both values go to
            // InternalError.Init.
            var lifeTime = Settings.ReadSetting<int>("ZenvalorPoster", "Log", "MaxLiveTime", 2);
            var countForGuid = Settings.ReadSetting<int>("ZenvalorPoster", "Log", "MaxCountForGuid", 300);

            InternalError.Init(lifeTime, countForGuid);
        }

        private static void InitInstanceFlags()
        {
            Variables.UseDoEvents = Settings.ReadSetting<bool>("ZenvalorPoster", "Instance", "UseDoEvents", true);
            Variables.UseRaiseIdle = Settings.ReadSetting<bool>("ZenvalorPoster", "Instance", "UseRaiseIdle", false);
        }

        private static void InitInternal()
        {
            try
            {
                /*
                 * Log folders
                 */
                var appPath = Application.StartupPath + "\\Logs";
                if (!Directory.Exists(appPath)) Directory.CreateDirectory(appPath);
                appPath = appPath + "\\GS";

                if (!Directory.Exists(appPath)) Directory.CreateDirectory(appPath);
                var path = appPath + "\\PM";
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                path = appPath + "\\ZP";
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                // Reading TrashFolder can write its default setting and save the settings file as
                // a side effect.
                if (!Directory.Exists(TrashFolder)) Directory.CreateDirectory(TrashFolder);
            }
            catch (Exception ex)
            {
                Log.DebugException("Creating trash folders for settings", ex);
            }
        }

        public static string TrashFolder
        {
            get
            {
                // A path starting with a backslash counts as relative to the application's startup
                // folder, so the default "\Trash" becomes StartupPath + "\Trash". A stored
                // absolute path is returned unchanged.
                var result = "\\Trash";
                if (_sds == null)
                    Init();

                var storedPath = Settings.ReadSetting("Instance", "Main", "CacheCookiePath", null) as string;
                if (storedPath == null)
                {
                    Settings.WriteSetting("Instance", "Main", "CacheCookiePath", result);
                    Save();
                }
                else
                    result = storedPath;

                if (result.StartsWith("\\"))
                    result = Application.StartupPath + result;

                return result;
            }
        }

		public static int InstanceCommandTimeout {
			get {
				int result = 5;
				if (_sds == null)
					Init ();

				// A stored value is cast directly to int, so it must be held as an int. When
				// absent, the default 5 is written and saved on the first read.
				var storedTimeout = Settings.ReadSetting ("Instance", "Main", "InstanceCommandTimeout", null);
				if (storedTimeout == null) {
					Settings.WriteSetting ("Instance", "Main", "InstanceCommandTimeout", result);
					Save ();
				} else
					result = (int)storedTimeout;
				return result;
			}
			set {
				Settings.WriteSetting ("Instance", "Main", "InstanceCommandTimeout", value);
				Save ();
			}
		}

        /// <summary>
        /// Replaces the settings without running InitInternal, InitLog or InitInstanceFlags, and
        /// returns LoadFromFile's result.
        /// </summary>
        public static bool Load(string path)
        {
            _sds = new SettingsDataStructure();
            return _sds.LoadFromFile(path);
        }

		/// <summary>
		/// Returns false when nothing is loaded. Save() instead writes to the standard global
		/// settings file and does nothing when nothing is loaded.
		/// </summary>
		public static bool Save(string path)
		{
			if (_sds == null)
				return false;

			return _sds.SaveToFile(path);
		}
		public static void Save()
		{			
			if (_sds != null)
				_sds.SaveToFile(SettingsLocationManager.Instance.GetFilePath(SettingsType.Settings, Constants.settingglobalfile));
		}

        public static SettingsDataStructure Settings 
        {
            get 
            {
                // Lazily initialises from the default settings file, logging the stack of the
                // first access. An exception from Init is logged as fatal and kills the process.
                if (_sds == null)
                {
                    var trace = new System.Diagnostics.StackTrace();
                    Log.Debug("Обращение к неинициализированному объекту GlobalSettings. Stack: " + trace);
                    try
                    {
                        Init();
                    }
                    catch (Exception ex)
                    {
                        Log.FatalException("Global Settings not initialized", ex);
                        // иначе будем теряться при неправильном отображении ошибки
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                }
                return _sds;
            }
        }
    }
}
