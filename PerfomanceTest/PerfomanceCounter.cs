/*
 * Estimates how many instances the machine can host, using its physical RAM and the time a
 * CPU-bound computation takes. That computation approximates pi with the midpoint rule on 4/(1+x²)
 * over [0,1]. GetMaxAvailableInstanceCount reads RAM through WMI and returns fixed counts for
 * machines of 2048 MB or less. Otherwise it takes the smaller of the memory-based and timing-based
 * counts and multiplies it by BASE_INSTANCE_COUNT. Exceptions are logged at debug level and
 * replaced by fallback values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace PerfomanceTest
{
    public static class PerfomanceCounter
	{
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private const int BASE_PROCESSOR_MAX_COUNT_DEFAULT = 15;
        private const int BASE_INSTANCE_COUNT = 10;
        private const int INSTANCE_PROCESSOR_PARALLEL_TEST_TIME_DEFAULT = 2410;
		private const int INSTANCE_PROCESSOR_MULTITHREAD_TEST_TIME_DEFAULT = 2475;

        private const long PI_CALCULATION_ITERATION_COUNT = 500000000;

        private static readonly object MultiThreadSyncObj = new object();
		private static double _multiThreadPiSum = 0;

        #region "HELPERS"

        /// <summary>
        /// Get machine total ram
        /// </summary>
        /// <returns>physical memory size (MB), default 1GB</returns>
        private static int TotalRam()
        {
            var win32ComputerSystem = new ManagementClass("Win32_ComputerSystem");
            var computerSystemCollection = win32ComputerSystem.GetInstances();


            foreach (ManagementObject computerSystem in computerSystemCollection)
            {
                // Only the first WMI instance is read; the byte count is divided by 1048576 to
                // give MB, so 8589934592 bytes gives 8192.
                return Convert.ToInt32((Convert.ToDouble(computerSystem.Properties["TotalPhysicalMemory"].Value) / 1048576.0));
            }

            // Reached only when WMI returns no instances.
            return 1000;
        }

        #region "MEMORY"

        /// <summary>
        /// Run memory test
        /// </summary>
        /// <returns>max memory instance count</returns>
        #endregion

        private static int RunMemoryTest(int memoryMaxUsageMBytes)
        {
            try
            {
                // Integer division: 8192 MB with 100 MB per instance gives 8192 / 1000 = 8. A zero
                // argument throws DivideByZeroException, which is caught, so the method returns
                // -1.
                return TotalRam() / (memoryMaxUsageMBytes * BASE_INSTANCE_COUNT);
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }

            return -1;
        }

        #endregion

        #region "PROCESSOR"

        /// <summary>
        /// Run processor test
        /// </summary>
        /// <returns>max processor instance count</returns>
        private static int RunProcessorTest()
        {
            try
            {
                var processorExecutionTime = ParallelPiCalculationTest(PI_CALCULATION_ITERATION_COUNT);
				// Maps elapsed time to a copy count: taking 2410 ms gives 15, 1205 ms gives 30, so
				// a faster processor allows more copies; a -1 timing yields -1.
				return processorExecutionTime > 0 ? (int)((INSTANCE_PROCESSOR_PARALLEL_TEST_TIME_DEFAULT / (double)processorExecutionTime) * BASE_PROCESSOR_MAX_COUNT_DEFAULT) : -1;
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }

            return -1;
        }

        /// <summary>
        /// Parallel test
        /// </summary>
        private static int ParallelPiCalculationTest(long iterationCount)
        {
            try
            {
				var stopwatch = Stopwatch.StartNew();

				var sum = 0d;
				// Each index i samples the midpoint x = (i + 0.5) / iterationCount, so multiplying
				// the summed terms by step approximates the integral, which equals pi.
				var step = 1d / iterationCount;
				var syncObj = new object();
				
				// Partitioner.Create splits [0, iterationCount) into chunks. Each worker sums its
				// chunks into a local partial starting at 0, and the final delegate merges each
				// partial into sum under the lock.
				Parallel.ForEach(Partitioner.Create(0, iterationCount),
				() => 0d,
				(range, state, partial) =>
				{
					for (long i = range.Item1; i < range.Item2; i++)
					{
						var x = (i + 0.5) * step;
						partial += (4.0 / (1.0 + x * x));
					}
					return partial;
				},
				partial =>
				{
					lock (syncObj)
					{
						sum += partial;
					}
				});


                var pi = step * sum;
                // The timing counts only if the result rounds to 3.14; any other result falls
                // through to -1.
                if (Math.Round(pi, 2) == Math.Round(Math.PI, 2))
                {
					stopwatch.Stop();
                    return (int) stopwatch.ElapsedMilliseconds;
                }
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }

            return -1;
        }

        /// <summary>
        /// MT test
        /// </summary>
		private static int MultiThreadPiCalculation(long stepsCount)
		{
		    try
		    {
				var stopwatch = Stopwatch.StartNew();

				// The shared static sum must be reset here because worker threads only add to it.
				_multiThreadPiSum = 0;
				var step = 1 / (double)stepsCount;
				// The range is split evenly across cores, and the last thread runs to stepsCount
				// to pick up the remainder. For example, 10 steps on 4 cores gives [0,2), [2,4),
				// [4,6) and [6,10).
				var rangeLenght = stepsCount / Environment.ProcessorCount;
				var threads = new List<Thread>();
		        for (var i = 0; i < Environment.ProcessorCount; i++)
		        {
					var t = new Thread(MultiThreadPiThreadStart);
		            threads.Add(t);
		            t.Start(new List<object>() { step, i * rangeLenght, i == Environment.ProcessorCount -1 ? stepsCount : (i + 1) * rangeLenght});
		        }

		        foreach (var t in threads)
		        {
		            // Every thread must finish adding its partial before the sum is read.
		            t.Join();
		        }

                var pi = step * _multiThreadPiSum;
                if (Math.Round(pi, 2) == Math.Round(Math.PI, 2))
                {
					stopwatch.Stop();
                    return (int) stopwatch.ElapsedMilliseconds;
                }
		    }
            catch (Exception e)
            {
                Log.Debug(e);
            }

			return -1;
        }

	    private static void MultiThreadPiThreadStart(object parameters)
	    {
	        var partial = 0d;
		    // The list holds a boxed double, then two boxed longs, so these unboxing casts must
		    // match those exact types.
		    var step = (double)(((List<object>) parameters).ElementAt(0));
			var from = (long)(((List<object>)parameters).ElementAt(1));
			var to = (long)(((List<object>)parameters).ElementAt(2));

			for (var i = from; i < to; i++)
			{
				var x = (i + 0.5) * step;
				partial += (4.0 / (1.0 + x * x));
			}

			// The lock serialises the additions to the shared sum from concurrent threads.
			lock (MultiThreadSyncObj)
			{
				_multiThreadPiSum += partial;
			}
		}

        #endregion

        #region "INSTANCE"

        /// <summary>
        /// Run performance test
        /// </summary>
        public static int GetMaxAvailableInstanceCount(int memoryMaxUsageMbytes)
        {
            try
            {
                var totalRam = TotalRam();

                #region "DEFAULTS"
                //less than 1GB
                if (totalRam <= 1024)
                    return 5;

                //less than 2GB
                if (totalRam <= 2048)
                    return BASE_INSTANCE_COUNT;

                #endregion

                var memoryMaxInstanceCount = RunMemoryTest(memoryMaxUsageMbytes);
                var processorMaxInstanceCount = RunProcessorTest();

                // The default of 15 applies only when the smaller count is exactly -1. For memory
                // 8 and processor 20 the result is 8, so the method returns 80; a memory failure
                // gives 15, so it returns 150.
                var instanceMaxCount = Math.Min(memoryMaxInstanceCount, processorMaxInstanceCount) == -1
                    ? BASE_PROCESSOR_MAX_COUNT_DEFAULT
                    : Math.Min(memoryMaxInstanceCount, processorMaxInstanceCount);

                return instanceMaxCount * BASE_INSTANCE_COUNT;
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }

            // 150 equals the default processor count (15) times BASE_INSTANCE_COUNT (10), which
            // matches the failure path above.
            return 150;
        }
        #endregion
    }
}
