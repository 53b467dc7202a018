using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Global.IE
{
    /// <summary>
    /// Позволяет управлять версией IE
    /// </summary>
    public static class Version
    {
        private static readonly object SyncObject = new object();
        private static int _ieVersion;

        /// <summary>
        /// Получить версию IE браузера. Если версию определить не удалось, возвращается версия 8
        /// </summary>
        /// <returns></returns>
        public static string GetIeVersion()
        {
            // Any registry error falls back to version 8 through the catch below, so callers
            // always get a numeric string and never an exception.
            try
            {
                var ieKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Internet Explorer");

                if (ieKey != null)
                {
                    return GetVersionFromRegistry(ieKey);
                }

                // The registry lookup ignores case, so this second spelling only runs when the
                // first key was missing, and it normally fails the same way.
                ieKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer");
                if (ieKey != null)
                {
                    return GetVersionFromRegistry(ieKey);
                }
            }
            catch (Exception)
            {
                _ieVersion = 8;
                return _ieVersion.ToString();
            }

            // Both keys missing gives the same fallback as a failure, so IeMajorVersion is 8
            // rather than 0 afterwards.
            _ieVersion = 8;
            return _ieVersion.ToString();
        }

        /// <summary>
        /// исправление ключа реестра
        /// </summary>
        /// <param name="path">путь</param>
        public static void ForceFeaturesToCurrentVersion(string path)
        {
            try
            {
                // Every .exe in the folder is registered, not just the running one, so helper
                // executables get the same emulation mode.
                var exeNames = Directory.GetFiles(path, "*.exe");

                // HKCU
                var featureControlKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl", true);

                // Without the FeatureControl key nothing is written, and emulation stays at the
                // browser default.
                if (featureControlKey == null) return;

                // FEATURE_BROWSER_EMULATION
                RegistryKey browserEmulationKey;

                try
                {
                    browserEmulationKey = featureControlKey.OpenSubKey("FEATURE_BROWSER_EMULATION", true);
                }
                catch (Exception)
                {
                    browserEmulationKey = featureControlKey.CreateSubKey("FEATURE_BROWSER_EMULATION");
                }

                // OpenSubKey returns null rather than throwing when the key is absent, so this is
                // the usual path that creates it.
                if (browserEmulationKey == null) browserEmulationKey = featureControlKey.CreateSubKey("FEATURE_BROWSER_EMULATION");

                foreach (var exeFile in exeNames.Select(name => new FileInfo(name)))
                {
                    // The value is the major version times 1111 up to 9, for example 8 gives 8888,
                    // and times 1000 plus 1 from 10 on, for example 11 gives 11001. It relies on
                    // GetIeVersion having run first, otherwise _ieVersion is 0 and 0 is written.
                    var emulation = _ieVersion >= 10 ? _ieVersion*1000 + 1 : _ieVersion*1111;
                    browserEmulationKey?.SetValue(exeFile.Name, emulation, RegistryValueKind.DWord);
                    // A second entry is written without the extension, so "app.exe" also gets an
                    // "app" entry.
                    browserEmulationKey?.SetValue(exeFile.Name.Replace(exeFile.Extension, string.Empty), emulation,
                        RegistryValueKind.DWord);
                }
            }
            catch (Exception)
            {
            }
        }

        private static string GetVersionFromRegistry(RegistryKey ieKey)
        {
            // IE 10 and later keep their version in "svcVersion" and a "Version" that starts with
            // 9. Throws if both are absent or the first part is not numeric; GetIeVersion catches
            // that and falls back to 8.
            var version = (ieKey.GetValue("svcVersion") ?? ieKey.GetValue("Version")).ToString();

            // сохранить версию IE
            _ieVersion = Convert.ToInt32(version.Split('.')[0]);
            return version;
        }

        /// <summary>
        /// Мажорная версия IE браузера
        /// </summary>
        public static int IeMajorVersion
        {
            get
            {
                // The lock is on the read only, and the writes in GetIeVersion are not under it.
                lock (SyncObject)
                {
                    return _ieVersion;
                }
            }
        }
    }
}
