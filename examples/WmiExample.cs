/*
 * Prints machine facts through WMI and two helper libraries: total physical memory, the instance
 * count PerfomanceCounter allows at a given number of megabytes per instance, and grouped hardware
 * information.
 */
using System;
using System.Management;
using Diagnostic.DataCollectors;
using PerfomanceTest;

namespace Examples
{
    internal static class WmiExample
    {
        public static int PerfomanceTest(string[] args)
        {
            int limit = args.Length > 0 ? int.Parse(args[0]) : 100;
            foreach (ManagementObject computerSystem in new ManagementClass("Win32_ComputerSystem").GetInstances())
            {
                var bytes = Convert.ToDouble(computerSystem.Properties["TotalPhysicalMemory"].Value);
                // For example, 8589934592 bytes prints as 8388608 kB and 8192 MB; the MB value is
                // rounded to an int.
                Console.WriteLine("Win32_ComputerSystem.TotalPhysicalMemory: {0} bytes ({1} kB, {2} MB)", bytes, bytes / 1024, Convert.ToInt32(bytes / 1048576.0));
            }
            Console.WriteLine("Max instance count at {0} MB each: {1}", limit, PerfomanceCounter.GetMaxAvailableInstanceCount(limit));
            return 0;
        }

        public static int Hardware(string[] args)
        {
            foreach (var item in HardwareInfoCollector.GetHardInformation())
            {
                Console.WriteLine("{0}:", item.Key);
                // Each CRLF is replaced so every line of a multi-line value is indented by two
                // spaces.
                Console.WriteLine("  " + item.Value.Replace("\r\n", Environment.NewLine + "  "));
            }
            return 0;
        }
    }
}
