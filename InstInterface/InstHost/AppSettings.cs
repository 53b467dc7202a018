/*
 * Keeps the installer host's options in one lazily created shared instance, which is read from and
 * written to an XML file beside the application. Load fills the properties from the root's child
 * elements by name. Save rebuilds the file from a fresh settings root. Both have overloads that
 * use the default path.
 */
using System;
using System.IO;
using System.Xml;

namespace InstHost
{
    /// <summary>
    /// Stores settings that persist between uses of the installer and uninstaller.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Resolved against the application's base directory, so the file location does not depend
        /// on the working directory.
        /// </summary>
        protected static string defaultPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "inst_host.config");
        protected static AppSettings instance;

        private bool uninstall;

        public bool Uninstall
        {
            get { return uninstall; }
            set { uninstall = value; }
        }


        private bool demo;

        /// <summary>
        /// A demo install updates an installed product only to a later build of the same version.
        /// </summary>
        public bool Demo
        {
            get { return demo; }
            set { demo = value; }
        }


        private string defaultSelected;

        public string DefaultSelected
        {
            get { return defaultSelected; }
            set { defaultSelected = value; }
        }


        /// <summary>
        /// Build default values.
        /// </summary>
        public AppSettings()
        {
            Uninstall = false;
            // Demo is not set here and keeps the bool default of false.
            DefaultSelected = "";
        }

        public static AppSettings Instance
        {
            get
            {
                // Created on first access, the instance holds constructor defaults until Load is
                // called on it.
                if (instance == null)
                {
                    instance = new AppSettings();
                }
                return instance;
            }
        }

        public void Load()
        {
            Load(defaultPath);
        }
        public void Load(string path)
        {
            // Any failure is swallowed, such as a missing file, malformed XML or a value that
            // bool.Parse rejects. Properties set before the failure keep their new values.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                if (doc.DocumentElement != null)
                {
                    // Unknown element names are ignored, and a repeated name leaves the last
                    // value.
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        if (node.Name == "DefaultSelected")
                        {
                            DefaultSelected = node.InnerText;
                        }
                        else
                            if (node.Name == "Uninstall")
                        {
                            // bool.Parse ignores case, so "True" and "false" both work, while
                            // "yes" throws and ends loading.
                            Uninstall = bool.Parse(node.InnerText);
                        }
                        else
                            if (node.Name == "Demo")
                        {
                            Demo = bool.Parse(node.InnerText);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        public bool Save()
        {
            return Save(defaultPath);
        }
        public bool Save(string path)
        {
            XmlNode node;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<settings></settings>");
                node = doc.CreateElement("Uninstall");
                // ToString gives "True" or "False", which Load reads back through bool.Parse.
                node.InnerText = Uninstall.ToString();
                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.AppendChild(node);
                }
                node = doc.CreateElement("DefaultSelected");
                node.InnerText = DefaultSelected;
                if (doc.DocumentElement != null)
                {
                    doc.DocumentElement.AppendChild(node);
                }
                // Overwrites an existing file; any exception makes Save return false.
                doc.Save(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
