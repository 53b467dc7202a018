// Stands in for the WMI provider behind System.Management's root\CIMV2 classes: the Win32_* classes the
// callers query, read from this machine's /proc and /sys each time they are asked for.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Management
{
    internal static class Win32Classes
    {
        /// <summary>
        /// Each class yields instances carrying only the few properties set below, so reading any
        /// other property throws ManagementException "Not found" here. WMI instances of these
        /// classes carry many more properties.
        /// </summary>
        public static List<ManagementObject> GetInstances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_computersystem":
                    return ComputerSystem();
                case "win32_processor":
                    return Processors();
                case "win32_physicalmemory":
                    return PhysicalMemory();
                case "win32_diskdrive":
                    return DiskDrives();
                case "win32_videocontroller":
                    return VideoControllers();
                // Win32_Product always comes back empty in this stub, whereas WMI lists the
                // products installed through Windows Installer.
                case "win32_product":
                    return new List<ManagementObject>();
                default:
                    throw new ManagementException("Invalid class");
            }
        }

        private static ManagementObject Instance(params object[] namesAndValues)
        {
            var values = new Dictionary<string, object>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                values.Add((string)namesAndValues[i], namesAndValues[i + 1]);
            return new ManagementObject(values);
        }

        private static string ReadText(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        private static List<ManagementObject> ComputerSystem()
        {
            string memTotal = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
            ulong kBytes = ulong.Parse(memTotal.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
            return new List<ManagementObject> { Instance("TotalPhysicalMemory", kBytes * 1024) };
        }

        private static List<ManagementObject> Processors()
        {
            var processors = new List<Dictionary<string, string>>();
            foreach (string block in File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = new Dictionary<string, string>();
                foreach (string line in block.Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                        fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                if (fields.ContainsKey("processor"))
                    processors.Add(fields);
            }

            var result = new List<ManagementObject>();
            foreach (var socket in processors.GroupBy(p => Field(p, "physical id") ?? "0"))
            {
                var first = socket.First();
                string name = Field(first, "model name")
                              ?? string.Format("CPU implementer {0}, CPU part {1}", Field(first, "CPU implementer"), Field(first, "CPU part"));
                uint cores = Field(first, "cpu cores") != null
                    ? uint.Parse(Field(first, "cpu cores"))
                    : (uint)(Field(first, "core id") != null ? socket.Select(p => Field(p, "core id")).Distinct().Count() : socket.Count());
                result.Add(Instance("Name", name, "NumberOfCores", cores));
            }
            return result;
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        // SMBIOS type 17 (Memory Device) entries where the firmware exposes them, otherwise one bank holding
        // the online memory blocks.
        private static List<ManagementObject> PhysicalMemory()
        {
            var result = new List<ManagementObject>();
            const string dmi = "/sys/firmware/dmi/entries";
            if (Directory.Exists(dmi))
            {
                foreach (string entry in Directory.GetDirectories(dmi, "17-*"))
                {
                    byte[] raw = File.ReadAllBytes(Path.Combine(entry, "raw"));
                    int size = BitConverter.ToUInt16(raw, 0x0C);
                    if (size == 0 || size == 0xFFFF)
                        continue;
                    ulong capacity = size == 0x7FFF
                        ? BitConverter.ToUInt32(raw, 0x1C) * 1048576UL
                        : (ulong)(size & 0x7FFF) * ((size & 0x8000) != 0 ? 1024UL : 1048576UL);
                    object speed = raw[1] > 0x16 ? (object)(uint)BitConverter.ToUInt16(raw, 0x15) : null;
                    result.Add(Instance("Capacity", capacity, "BankLabel", DmiString(raw, raw[0x11]), "Speed", speed));
                }
            }
            if (result.Count == 0)
            {
                const string memory = "/sys/devices/system/memory";
                ulong blockSize = Convert.ToUInt64(ReadText(Path.Combine(memory, "block_size_bytes")), 16);
                ulong blocks = (ulong)Directory.GetDirectories(memory, "memory*").Count(d => ReadText(Path.Combine(d, "state")) == "online");
                // Where no memory device entries are found, one instance holds all online memory
                // with a null BankLabel and Speed, instead of one instance per installed module as
                // WMI gives.
                result.Add(Instance("Capacity", blocks * blockSize, "BankLabel", null, "Speed", null));
            }
            return result;
        }

        private static string DmiString(byte[] raw, int number)
        {
            if (number == 0)
                return null;
            int start = raw[1];
            for (int i = 1; i < number; i++)
                start = Array.IndexOf(raw, (byte)0, start) + 1;
            return Encoding.ASCII.GetString(raw, start, Array.IndexOf(raw, (byte)0, start) - start);
        }

        // Block devices backed by a device (loop, zram, device-mapper have none); sizes are in 512-byte sectors.
        private static List<ManagementObject> DiskDrives()
        {
            var result = new List<ManagementObject>();
            foreach (string block in Directory.GetDirectories("/sys/block").OrderBy(b => b))
            {
                if (!Directory.Exists(Path.Combine(block, "device")))
                    continue;
                string model = ReadText(Path.Combine(block, "device", "model"));
                ulong size = ulong.Parse(ReadText(Path.Combine(block, "size"))) * 512;
                result.Add(Instance("Model", string.IsNullOrEmpty(model) ? Path.GetFileName(block) : model, "Size", size));
            }
            return result;
        }

        // PCI display controllers (class 0x03xxxx); the caption is the bound driver, else the PCI id.
        private static List<ManagementObject> VideoControllers()
        {
            var result = new List<ManagementObject>();
            const string pci = "/sys/bus/pci/devices";
            if (!Directory.Exists(pci))
                return result;
            foreach (string device in Directory.GetDirectories(pci).OrderBy(d => d))
            {
                string deviceClass = ReadText(Path.Combine(device, "class"));
                if (deviceClass == null || !deviceClass.StartsWith("0x03"))
                    continue;
                var uevent = File.ReadAllLines(Path.Combine(device, "uevent")).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(f => f[0], f => f[1]);
                // WMI gives the adapter's display name as Caption, but this stub gives the bound
                // kernel driver's name or the PCI id instead.
                string caption = uevent.ContainsKey("DRIVER") ? uevent["DRIVER"] : "PCI\\" + uevent["PCI_ID"];
                string vram = ReadText(Path.Combine(device, "mem_info_vram_total"));
                result.Add(Instance("Caption", caption, "AdapterRAM", vram != null ? (object)(uint)Math.Min(ulong.Parse(vram), uint.MaxValue) : null));
            }
            return result;
        }
    }
}
