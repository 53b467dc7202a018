/*
 * Checks hardware-dependent helpers against what Linux reports in /proc and /sys for the machine
 * running the tests. These are the instance limit derived from memory and processor speed, the
 * hardware description collector and the WMI requirement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Diagnostic.DataCollectors;
using DiagnosticTools.DataTypes;
using InstInterface.Requirements;
using PerfomanceTest;
using Xunit;

namespace Tests.Wmi
{
    public class WmiTests
    {
        private static long MemTotalKBytes()
        {
            // MemTotal is given in kB. The first run of digits on its line is the value.
            var line = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
            return long.Parse(Regex.Match(line, @"\d+").Value);
        }

        [Fact]
        public void MaxInstanceCountFollowsFromTotalMemory()
        {
            // kB times 1024 divided by 1048576 gives MB, rounded by Convert.ToInt32. For example,
            // 8000000 kB gives 7812.5, which rounds to 7812. The limit is then 390, so the
            // expected count is 7812/3900 = 2, times 10 = 20. At most 1024 MB gives 5.
            var totalMb = Convert.ToInt32(MemTotalKBytes() * 1024 / 1048576.0);
            var limit = Math.Max(1, totalMb / 20);
            var expected = totalMb <= 1024 ? 5 : totalMb <= 2048 ? 10 : totalMb / (limit * 10) * 10;

            Assert.Equal(expected, PerfomanceCounter.GetMaxAvailableInstanceCount(limit));
        }

        [Fact]
        public void FasterProcessorAllowsMoreInstances()
        {
            // At 1 MB an instance memory allows thousands, so the processor test decides: a test
            // run of 2410 ms allows 15 instances, one of half that time 30.
            var watch = Stopwatch.StartNew();
            int count = PerfomanceCounter.GetMaxAvailableInstanceCount(1) / 10;
            double ms = watch.ElapsedMilliseconds;
            // The lower bound counts all elapsed time as the processor test, and the upper bound
            // allows 500 ms of overhead. For example, ms = 2410 allows 15 to 18.
            Assert.InRange(count, (int)(2410 * 15 / ms), (int)(2410 * 15 / Math.Max(ms - 500, 1)));
        }

        [Fact]
        public void HardwareDescriptionHoldsThisMachinesCpuMemoryAndDisks()
        {
            // The 60-second wait turns a collector stuck at its error message box into a failure
            // instead of a hang.
            var task = Task.Run(() => HardwareInfoCollector.GetHardInformation());
            Assert.True(task.Wait(TimeSpan.FromSeconds(60)), "the collector stopped at its error message box");
            Dictionary<HardData, string> info = task.Result;

            // Sums the "Cores:" counts over all listed processors. The total must lie between 1
            // and the logical processor count.
            var cores = Regex.Matches(info[HardData.CPU], @"Cores: (\d+)").Cast<Match>().Sum(m => int.Parse(m.Groups[1].Value));
            Assert.InRange(cores, 1, Environment.ProcessorCount);

            Assert.True(info.ContainsKey(HardData.RAM));
            // MemTotal in kB divided by 1048576 gives GB rounded to two places. The reported total
            // must be at least that.
            Assert.True(double.Parse(info[HardData.TotalRAM], System.Globalization.CultureInfo.InvariantCulture) >= Math.Round(MemTotalKBytes() / 1048576.0, 2));

            // Only block devices with a device subdirectory are checked. Their size file counts
            // 512-byte sectors.
            foreach (var block in Directory.GetDirectories("/sys/block").Where(b => Directory.Exists(Path.Combine(b, "device"))))
            {
                var bytes = long.Parse(File.ReadAllText(Path.Combine(block, "size")).Trim()) * 512;
                Assert.Contains(string.Format("Size: {0} Gb", Math.Round(bytes / 1024.0 / 1024 / 1024, 2)), info[HardData.Storage]);
            }
        }

        [Fact]
        public void WmiRequirementIsAvailable()
        {
            var requirement = new WMIRequirement();
            requirement.Define();
            Assert.True(requirement.IsAvailable);
        }
    }
}
