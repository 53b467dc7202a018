/*
 * Holds a fixed name-to-text table and looks texts up by name.
 */
using System.Collections.Generic;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Texts of the uninstall actions by name; the registry names follow RegisterProductAction.
    /// </summary>
    public static class InstallUtilities
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            { "IDS_FAILED", "Failed: " },
            { "IDS_REASON", ", reason: " },
            { "IDS_TOKEN", "{0}:{1} ({2})" },
            { "IDS_VERSIONFORMAT", "{0}\\{1}\\{2}" },
            { "IDS_REGSW", "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall" },
        };

        public static string GetCultureString(string name)
        {
            string text;
            // An unknown name comes back unchanged, so looking up "IDS_X" yields "IDS_X" rather
            // than null. A null name makes TryGetValue throw.
            return strings.TryGetValue(name, out text) ? text : name;
        }
    }
}
