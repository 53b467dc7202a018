/*
 * Builds folder paths for settings and configs under a fixed folder in the current user's roaming
 * application data folder, with each level taken from an enum member's name and joined by a
 * backslash. The overloads nest: the version path adds a version folder under the product folder,
 * and the component, sub-component and settings-type paths add further levels beneath it.
 */
using System;
using Global.SettingsManager.Enums;

namespace Global.SettingsManager
{
    public class SettingsLocation
    {
        public static readonly string AppDataFolder = string.Format(@"{0}\CyneRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

        public static string GetSettingsLocation(Products product)
        {
            // ToString("G") gives the member name, or the number for an undefined value.
            return string.Format(@"{0}\{1}", AppDataFolder, product.ToString("G"));
        }
        public static string GetSettingsLocation(Products product, int majorVersion)
        {
            // A negative major version maps to a Debug folder; for example, -1 gives
            // ...\<product>\Debug, while 3 gives ...\<product>\3.
            return string.Format(@"{0}\{1}\{2}", AppDataFolder, product.ToString("G"), majorVersion < 0 ? "Debug" : majorVersion.ToString());
        }
        public static string GetSettingsLocation(Products product, int majorVersion, Components component)
        {
            return string.Format(@"{0}\{1}", GetSettingsLocation(product, majorVersion), component.ToString("G"));
        }
        public static string GetSettingsLocation(Products product, int majorVersion, Components component, string subComponent)
        {
            // A null subComponent formats as empty, which leaves a trailing backslash.
            return string.Format(@"{0}\{1}\{2}", GetSettingsLocation(product, majorVersion), component.ToString("G"), subComponent);
        }

        public static string GetConfigsLocation()
        {
            return string.Format(@"{0}\CyneRex\Configs", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        }

        public static string GetSettingsLocation(Products product, int majorVersion, SettingsType type)
        {
            return string.Format(@"{0}\{1}", GetSettingsLocation(product, majorVersion), type.ToString("G"));
        }
    }
}
