/*
 * Reports whether the operating system is 64-bit or 32-bit. OSBits never returns Unknown, because
 * it only tests Environment.Is64BitOperatingSystem.
 */
using System;

namespace InstInterface
{
    /// <summary>
    /// Bitness of the running operating system.
    /// </summary>
    public static class OSVersionInfo
    {
        public enum SoftwareArchitecture
        {
            Unknown,
            Bit32,
            Bit64
        }

        public static SoftwareArchitecture OSBits
        {
            get { return Environment.Is64BitOperatingSystem ? SoftwareArchitecture.Bit64 : SoftwareArchitecture.Bit32; }
        }
    }
}
