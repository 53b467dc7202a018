/*
 * Serializable record describing an installable product: who makes it, its icon and version data,
 * its locale, its support links, and where it is installed and registered. Apart from a display
 * string, it holds only auto-properties.
 */
using System;
using System.Drawing;

namespace InstInterface
{
    [Serializable]
    public class ProductDescription
    {
        public string Manufacturer { get; set; }
        public string Name { get; set; }
        public string TypeID { get; set; }

        public Image Icon { get; set; }
        public String UninstallIconName { get; set; }

        public String Version { get; set; }
        public DateTime BuildDate { get; set; }
        public ProductTypeEnum ProductType { get; set; }
        public bool IsOnline { get; set; }
        public String Locale { get; set; }

        public String HelpLink { get; set; }
        public String URLInfoAbout { get; set; }
        public String URLUpdateInfo { get; set; }

        public string InstallDir { get; set; }
        public string RegistryPath { get; set; }

        public bool OldInstallStyle { get; set; }

        public override string ToString()
        {
            // A null Locale shows as HEAD. For example, Name X, no locale and Version 1.2 give "X
            // (HEAD) 1.2".
            return string.Format("{0} ({1}) {2}", Name, Locale ?? "HEAD", Version);
        }
    }
}
