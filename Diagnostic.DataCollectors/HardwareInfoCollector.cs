/*
 * Reads hardware details through WMI queries on the root\CIMV2 namespace and returns them as text
 * keyed by hardware category. Processors, video controllers, memory modules and disk drives are
 * queried one after another, and each of those categories gets one formatted line per device.
 * Installed memory capacity is also summed into a separate total entry. An exception anywhere in
 * the sequence ends collection, shows a message box and returns the entries built so far, so
 * callers may get a partial dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Windows.Forms;
using DiagnosticTools.DataTypes;

namespace Diagnostic.DataCollectors
{
    public static class HardwareInfoCollector
    {
        /// <summary>
        /// The result holds at most five keys: CPU, GPU, RAM, TotalRAM and Storage. A key is
        /// missing when its query returned no devices or failed before reaching it, except
        /// TotalRAM.
        /// </summary>
        public static Dictionary<HardData, string> GetHardInformation()
        {
            var result = new Dictionary<HardData, string>();
            try
            {
                var mosCpu = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
                foreach (ManagementObject managementObject in mosCpu.Get())
                {
                    // The first device creates the key and later devices are appended after a
                    // CRLF, so two processors give "NameA; Cores: 4\r\nNameB; Cores: 4".
                    if (!result.ContainsKey(HardData.CPU))
                    {
                        result.Add(HardData.CPU,
                            string.Format("{0}; Cores: {1}", managementObject["Name"],
                                managementObject["NumberOfCores"]));
                    }
                    else
                    {
                        result[HardData.CPU] = string.Format("{0}\r\n{1}", result[HardData.CPU],
                            string.Format("{0}; Cores: {1}",
                            managementObject["Name"],
                            managementObject["NumberOfCores"]));
                    }
                }
                var mosVideo = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController");
                foreach (ManagementObject managementObject in mosVideo.Get())
                {
                    if (!result.ContainsKey(HardData.GPU))
                    {
                        // AdapterRAM is in bytes, and dividing by 1024 twice gives megabytes
                        // rounded to two places. For example, 4294967296 becomes "4096". Invariant
                        // culture keeps a dot as the decimal separator.
                        result.Add(HardData.GPU, 
                            string.Format("{0}; RAM: {1} Mb", 
                                managementObject["Caption"],
                                Math.Round(Convert.ToDouble(managementObject["AdapterRAM"]) / 1024 / 1024, 2)
                                    .ToString(CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        result[HardData.GPU] = string.Format("{0}\r\n{1}", result[HardData.GPU],
                            string.Format("{0}; RAM: {1} Mb",
                                managementObject["Caption"],
                                Math.Round(Convert.ToDouble(managementObject["AdapterRAM"]) / 1024 / 1024, 2)
                                    .ToString(CultureInfo.InvariantCulture)));
                    }
                }
                var mosRam = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PhysicalMemory");
                // Holds raw bytes summed across every module and is converted to gigabytes only
                // once, after the loop.
                double totalRam = 0;
                foreach (ManagementObject managementObject in mosRam.Get())
                {
                    totalRam += Convert.ToDouble(managementObject["Capacity"]);
                    if (!result.ContainsKey(HardData.RAM))
                    {
                        // Capacity is in bytes, so it is divided by 1024 three times to get
                        // gigabytes. Unlike the GPU value, this number is formatted with the
                        // current culture.
                        result.Add(HardData.RAM, string.Format("BankLabel: {0}; RAM: {1} Gb; Speed: {2}", managementObject["BankLabel"], Math.Round(Convert.ToDouble(managementObject["Capacity"]) /1024/1024/1024, 2), managementObject["Speed"]));
                    }
                    else
                    {
                        result[HardData.RAM] = string.Format("{0}\r\n{1}", result[HardData.RAM],
                            string.Format("BankLabel: {0}; RAM: {1} Gb; Speed: {2}", 
                            managementObject["BankLabel"], 
                            Math.Round(Convert.ToDouble(managementObject["Capacity"])/1024/1024/1024, 2),
                            managementObject["Speed"]));
                    }
                }
                // This runs once the memory loop completes, even when no modules were returned, in
                // which case the total is "0". For example, two 8589934592-byte modules sum to
                // 17179869184 bytes, which is "16".
                if (!result.ContainsKey(HardData.TotalRAM))
                {
                    result.Add(HardData.TotalRAM, Math.Round(totalRam / 1024 / 1024 / 1024, 2).ToString(CultureInfo.InvariantCulture));
                }
                var mosStorage = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive");
                foreach (ManagementObject managementObject in mosStorage.Get())
                {
                    if (!result.ContainsKey(HardData.Storage))
                    {
                        // Size is in bytes and is shown in gigabytes rounded to two places.
                        result.Add(HardData.Storage, string.Format("{0}; Size: {1} Gb", managementObject["Model"], Math.Round(Convert.ToDouble(managementObject["Size"]) / 1024 / 1024 / 1024, 2)));
                    }
                    else
                    {
                        result[HardData.Storage] = string.Format("{0}\r\n{1}", result[HardData.Storage],
                            string.Format("{0}; Size: {1} Gb",
                            managementObject["Model"],
                            Math.Round(Convert.ToDouble(managementObject["Size"]) / 1024 / 1024 / 1024, 2)));
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported in a dialog rather than rethrown, so this blocks until the
                // user closes it.
                MessageBox.Show("Error during of getting information about hardware\r\n" + e.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            // Returns the dictionary in both the success and the error case. It is never null.
            return result;
        }
    }
}
