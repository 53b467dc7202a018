using InstResources;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Logger = InstInterface.Logger;


namespace InstInterface.Requirements
{
    /// <summary>
    /// Требования к минимальной версии операционной системы
    /// </summary>
    public class MinOSVersionRequirement : ProductRequirement
    {
        /// <summary>
        /// Список версий операционной системы
        /// </summary>
        public enum OSNamesEnum
        {
            /// <summary>
            /// Windows 2000
            /// </summary>
            Windows2000 = 0,
            /// <summary>
            /// Windows XP
            /// </summary>
            WindowsXP = 1,
            /// <summary>
            /// Windows 2003
            /// </summary>
            Windows2003 = 2,
            /// <summary>
            /// Windows Vista
            /// </summary>
            WindowsVista = 3,
            /// <summary>
            /// Windows 2008
            /// </summary>
            Windows2008 = 4,
            /// <summary>
            /// Windows 7 (Server edition - Windows 2008 R2)
            /// </summary>
            Windows7OrWindows2008R2 = 5
        }

        /// <summary>
        /// Maps each version to a dotted string of at least three integer parts. The first three
        /// become major, minor and build.
        /// </summary>
        private readonly Dictionary<OSNamesEnum, string> m_OSNameList;
        private readonly Dictionary<OSNamesEnum, string> m_DisplayNames;
        private OSNamesEnum m_Version;
        private int m_ServicePack;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MinOSVersionRequirement()
        {
            this.m_OSNameList = new Dictionary<OSNamesEnum, string>
            {
                { OSNamesEnum.Windows2000, "5.0.2195" },
                { OSNamesEnum.WindowsXP, "5.1.2600" },
                { OSNamesEnum.Windows2003, "5.2.3790" },
                { OSNamesEnum.WindowsVista, "6.0.6000" },
                { OSNamesEnum.Windows2008, "6.0.6001" },
                { OSNamesEnum.Windows7OrWindows2008R2, "6.1.7600" }
            };
            this.m_DisplayNames = new Dictionary<OSNamesEnum, string>
            {
                { OSNamesEnum.Windows2000, "Windows 2000" },
                { OSNamesEnum.WindowsXP, "Windows XP" },
                { OSNamesEnum.Windows2003, "Windows 2003" },
                { OSNamesEnum.WindowsVista, "Windows Vista" },
                { OSNamesEnum.Windows2008, "Windows 2008" },
                { OSNamesEnum.Windows7OrWindows2008R2, "Windows 7 (Windows 2008 R2)" }
            };
        }

        /// <summary>
        /// Минимальная версия
        /// </summary>
        public OSNamesEnum Version
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_Version;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_Version = value;
            }
        }

        /// <summary>
        /// Пакет обновления (SP)
        /// </summary>
        public int ServicePack
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_ServicePack;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_ServicePack = value;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when m_DisplayNames has no entry for Version. The service
        /// pack part is added only when ServicePack is above zero.
        /// </summary>
        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HiddenStrings.Get(15806) + this.m_DisplayNames[this.Version] +
                       (ServicePack > 0
                               ? HiddenStrings.Get(15896) + this.ServicePack
                               : "") + HiddenStrings.Get(3688);
            }
        }

        /// <summary>
        /// Инициализация необходимых проверок
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Define()
        {
            try
            {
                // A missing map entry, fewer than three parts or a non-numeric part throws here.
                // The catch then only logs a warning and leaves isAvailable unchanged.
                string[] parts = this.m_OSNameList[this.Version].Split(new char[] {'.'});
                // ServicePack goes in the revision slot, shifted into its high word as Windows
                // reports it there, so it only breaks a tie when major, minor and build are equal.
                // For example, 5.1.2600 with service pack 3 passes only if the running OS revision
                // is at least 3 << 16.
                Version minVersion = new Version(int.Parse(parts[0]),
                        int.Parse(parts[1]),
                        int.Parse(parts[2]), this.ServicePack << 16);
                // Environment.OSVersion can report a lower version than the real one when the
                // process has no compatibility manifest.
                this.isAvailable = Environment.OSVersion.Version.CompareTo(minVersion) >= 0;

                Logger.Write(string.Concat(HiddenStrings.Get(15170), this.Name,
                        HiddenStrings.Get(480), this.isAvailable));
            }
            catch (Exception ex)
            {
                Logger.Write(string.Concat(HiddenStrings.Get(15170), this.Version,
                        HiddenStrings.Get(480), ex), Logger.MessageStatus.Warning);
            }
        }
    }
}
