/*
 * Keeps one process-wide base folder for settings, starting at the application's startup folder,
 * and hands out per-type subfolders and file paths beneath it. Init replaces the base from a
 * product and version lookup or from an explicit path, and InitFromCommandArguments takes that
 * path from a -sp argument, so one of them should run before locations are requested. Each lookup
 * creates its folder if it is missing.
 */
using System.Collections.Generic;
using Global.SettingsManager.Enums;
using System.Linq;
using System;
using System.IO;
using System.Windows.Forms;

namespace Global.SettingsManager
{
    public class SettingsLocationManager
    {
        protected SettingsLocationManager()
        {
            _baseLocation = Application.StartupPath;
        }

        private static readonly Lazy<SettingsLocationManager> _instance = new Lazy<SettingsLocationManager>(() => new SettingsLocationManager());
        private string _baseLocation;

        public static SettingsLocationManager Instance
        {
            get { return _instance.Value; }
        }

        public string BaseLocation
        {
            get { return _baseLocation; }
        }

        public void Init(Enums.Products product, int majorVersion)
        {
            _baseLocation = SettingsLocation.GetSettingsLocation(product, majorVersion);
            CreateDirectoryIfNotExists(_baseLocation);
        }

        public void Init(string path)
        {
            _baseLocation = path;
            CreateDirectoryIfNotExists(_baseLocation);
        }
        
        public string GetLocation(SettingsType type)
        {
            string location = Path.Combine(_baseLocation, type.ToString());
            // ExternalAssemblies is the exception: it always sits under the startup folder,
            // whatever base was set.
            if (type == SettingsType.ExternalAssemblies)
                location = Path.Combine(Application.StartupPath, type.ToString());
            CreateDirectoryIfNotExists(location);
            // The trailing backslash lets callers append a file name directly; for a base C:\App
            // and a type named X this gives C:\App\X\.
            return String.Format("{0}\\", location);
        }

        public string GetFilePath(SettingsType type, string fileName)
        {
            return Path.Combine(GetLocation(type), fileName);
        }

        private void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        public static string[] InitFromCommandArguments(string[] args)
        {
            List<string> lstArgs = args.ToList();
            int directoryPathIndex = lstArgs.FindIndex(s => s.Equals("-sp", StringComparison.OrdinalIgnoreCase));
            // Example: {"-sp"} alone has index 0 equal to Count - 1 and throws because no path
            // follows; a missing -sp gives -1 and also throws.
            if (directoryPathIndex < 0 || lstArgs.Count - 1 == directoryPathIndex)
                throw new Exception("arguments is invalid");
            string path = lstArgs[directoryPathIndex + 1];
            // The "-sp" pair is removed from a copy, and the remaining arguments come back.
            lstArgs.RemoveRange(directoryPathIndex, 2);
            Instance.Init(path);
            return lstArgs.ToArray();
        }
    }
}
