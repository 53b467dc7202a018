using System;
using System.Xml.Serialization;

namespace CyneRex.ModulesInfo
{
    /// <summary>
    /// Описание модуля в update.xml
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo()
        {
            MinSoftwareVersion = new Version(0, 0);
        }

        /// <summary>
        /// Имя файла модуля
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Контрольная сумма MD5 файла модуля
        /// </summary>
        public string Hash { get; set; }

        public string Category { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Минимальная версия программы, для которой предназначен модуль
        /// </summary>
        [XmlIgnore]
        public Version MinSoftwareVersion { get; set; }

        [XmlElement("MinSoftwareVersion")]
        public string MinSoftwareVersionText
        {
            get { return MinSoftwareVersion.ToString(); }
            set { MinSoftwareVersion = new Version(value); }
        }
    }
}
