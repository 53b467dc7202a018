/*
 * Builds named-pipe WCF hosts and client channels, and can start a server process and connect to
 * it. CreateHost and CreateChannel share one binding setup whose size limits come from a single
 * setting, and each reports success as a bool instead of throwing. CreateChannel retries in a loop
 * and checks each new proxy with an IsAlive call on a side thread bounded by TimeoutAliveCheck.
 * RunAndConnectService wraps RunProcess and CreateChannel in an outer restart loop. It stores a
 * ProcessInfo in the returned WcfKeeper so the keeper can find or relaunch the process later.
 */
using System;
using System.Linq;
using System.ServiceModel;
using CyneRex.InterfacesLibrary;
using System.Threading;
using System.Diagnostics;
using Global.ZenvalorExtensions;

namespace Global.WcfHelpers
{
    using NLog;
    public static class WcfHelper
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Overload that discards the binding and returns the same success flag as the full
        /// overload.
        /// </summary>
        public static bool CreateHost(out ServiceHost host, HostInfo info)
        {
            NetNamedPipeBinding binding;
            return CreateHost(out host, out binding, info);
        }

        /// <summary>
        /// Opens a ServiceHost on info.HostAdresses with one endpoint per entry in
        /// info.EndPointAdresses, all sharing one binding. It returns false when any step throws.
        /// The host is then closed if it was built, but it still comes back through the out
        /// parameter, so callers must check the result rather than test host for null.
        /// </summary>
        public static bool CreateHost(out ServiceHost host, out NetNamedPipeBinding binding, HostInfo info )
        {
            // Only the first base address is logged; an empty array logs a placeholder instead of
            // throwing.
            Log.Trace("WcfHelper: CreateHost " + (info.HostAdresses.Length > 0 ? info.HostAdresses[0].AbsolutePath : "havent host uri" ));
            host = null;
            binding = null;
            bool retVal = true;
            try
            {
                //Чтоб не переписывать весь алгоритм
                Type serviceType = info.HostType;
                Object serviceObj = info.HostObj;

                Uri[] baseAddress = info.HostAdresses;
                Type endPointType = info.EndPointType;
                string[] endPointAddresses = info.EndPointAdresses;
                TimeSpan closeTimeout = info.CloseTimeout;
                TimeSpan receiveTimeout = info.ReceiveTimeout;
                TimeSpan sendTimeout = info.SendTimeout;

                // With a service object the host serves that one instance; otherwise WCF creates
                // instances of HostType.
                host = serviceObj != null ? new ServiceHost(serviceObj, baseAddress) : new ServiceHost(serviceType, baseAddress);
                // Buffer, pool, message and reader-quota limits all take this one value, 10485760
                // bytes (10 MiB) by default, so changing the setting changes every limit together.
                // CreateChannel reads the same key.
                int maxBufferSize = GlobalSettings.Settings.ReadSetting<int>("ZenvalorPoster", "Threads", "MaxBufferSize", 10485760);
                binding = new NetNamedPipeBinding
                              {
                                  MaxConnections = info.MaxConnections,
                                  MaxBufferSize = maxBufferSize,
                                  MaxBufferPoolSize = maxBufferSize,
                                  MaxReceivedMessageSize = maxBufferSize,
                                  ReaderQuotas =
                                      {
                                          MaxArrayLength = maxBufferSize,
                                          MaxBytesPerRead = maxBufferSize,
                                          MaxStringContentLength = maxBufferSize,
                                          MaxNameTableCharCount = maxBufferSize
                                      }
                              };
                
                // A zero TimeSpan in HostInfo keeps the binding's default timeout.
                if (closeTimeout != TimeSpan.Zero) binding.CloseTimeout = closeTimeout;
                if (receiveTimeout != TimeSpan.Zero) binding.ReceiveTimeout = receiveTimeout;
                if (sendTimeout != TimeSpan.Zero) binding.SendTimeout = sendTimeout;

                foreach (var endPointAdress in endPointAddresses)
                {
                    host.AddServiceEndpoint(endPointType, binding, endPointAdress);
                }

                // Open is where address and contract errors surface; they land in the catch below.
                host.Open();
            }
            catch (Exception ex)
            {
                retVal = false;
                // Releases a half-built host. CloseHost logs and drops its own errors, so the
                // original exception is the one logged.
                CloseHost(host);
                Log.TraceException(string.Format("Error in WcfHelper.CreateHost Type: {0}", info.HostType), ex);
            }
            return retVal;
        }

        /// <summary>
        /// Overload that discards the binding and factory; the keeper holds them afterwards and
        /// releases them through Close.
        /// </summary>
        public static bool CreateChannel<TEndPointType>(out WcfKeeper<TEndPointType> keeper, ChannelInfo info, int? pid = null) where TEndPointType : class, IWcfService
        {
            NetNamedPipeBinding binding;
            ChannelFactory<TEndPointType> pipeFactory;
            return CreateChannel(out keeper, out binding, out pipeFactory, info, pid);
        }

        /// <summary>
        /// Returns true if a channel to endPointAdress answers IsAlive within timeout milliseconds
        /// on a single attempt, and closes that channel right away. The alive check and all three
        /// binding timeouts use the same value, for example 3000 ms each.
        /// </summary>
        public static bool Ping<TEndPointType>(string endPointAdress, int timeout = 3000) where TEndPointType : class, IWcfService
        {
            try
            {
                WcfKeeper<TEndPointType> srv;
                // A ConnectTriesCount of 1 means CreateChannel makes one attempt and never sleeps
                // before a retry.
                if (CreateChannel(out srv, new ChannelInfo
                {
                    EndPointAdress = endPointAdress,
                    ConnectTriesCount = 1,
                    TimeoutAliveCheck = new TimeSpan(0, 0, 0, 0, timeout),
                    CloseTimeout = new TimeSpan(0, 0, 0, 0, timeout),
                    ReceiveTimeout = new TimeSpan(0, 0, 0, 0, timeout),
                    SendTimeout = new TimeSpan(0, 0, 0, 0, timeout)
                }))
                {
                    srv.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.TraceException("WcfHelper: Ping", ex);
            }
            return false;
        }

        /// <summary>
        /// Creates a proxy to endPointAdress, retrying up to info.ConnectTriesCount times with a
        /// one-second pause between tries. It returns the proxy wrapped in a WcfKeeper that carries
        /// a copy of the settings for later reconnects. A supplied pid ties the retries to that
        /// process, so they stop once it is gone. After the last failure it returns false, with
        /// keeper and pipeFactory closed but still assigned.
        /// </summary>
        public static bool CreateChannel<TEndPointType>(out WcfKeeper<TEndPointType> keeper, out NetNamedPipeBinding binding, out ChannelFactory<TEndPointType> pipeFactory, ChannelInfo info, int? pid = null) where TEndPointType : class, IWcfService
        {
            Log.Trace("WcfHelper: CreateChannel " + info.EndPointAdress);
         
            keeper = null;
            binding = null;
            pipeFactory = null;
            bool retVal = true;
            try
            {

                //Чтоб не переписывать весь алгоритм
                string endPointAdress = info.EndPointAdress;
                int connectTriesCount = info.ConnectTriesCount;
                // leftTries counts down per failure, while connectTriesCount keeps the original
                // number for the copy stored in the keeper. ConnectTriesCount must be at least 1
                // for any attempt to be made.
                int leftTries = info.ConnectTriesCount;
                TimeSpan closeTimeout = info.CloseTimeout;
                TimeSpan receiveTimeout = info.ReceiveTimeout;
                TimeSpan sendTimeout = info.SendTimeout;
                TimeSpan operationTimeout = info.OperationTimeout;
                TimeSpan timeoutAliveCheck = info.TimeoutAliveCheck;
                object callbackObj = info.CallbackObj;
                // Same setting and default as CreateHost, so client and host limits match when
                // both read it.
                int maxBufferSize = GlobalSettings.Settings.ReadSetting<int>("ZenvalorPoster", "Threads", "MaxBufferSize", 10485760);
                binding = new NetNamedPipeBinding
                              {
                                  MaxConnections = info.MaxConnections,
                                  MaxBufferSize = maxBufferSize,
                                  MaxBufferPoolSize = maxBufferSize,
                                  MaxReceivedMessageSize = maxBufferSize,
                                  ReaderQuotas =
                                      {
                                          MaxArrayLength = maxBufferSize,
                                          MaxBytesPerRead = maxBufferSize,
                                          MaxStringContentLength = maxBufferSize,
                                          MaxNameTableCharCount = maxBufferSize
                                      }
                              };
                if (closeTimeout != TimeSpan.Zero) binding.CloseTimeout = closeTimeout;
                if (receiveTimeout != TimeSpan.Zero) binding.ReceiveTimeout = receiveTimeout;
                if (sendTimeout != TimeSpan.Zero) binding.SendTimeout = sendTimeout;

                while (leftTries > 0)
                {
                    Log.Trace("WcfHelper: Try to connect to channel, left attempts " + leftTries);
                    try
                    {
                        // A callback object selects a duplex factory, so the service can call back
                        // into callbackObj. The factory is rebuilt on every attempt.
                        pipeFactory = callbackObj == null 
                            ? new ChannelFactory<TEndPointType>(binding, new EndpointAddress(endPointAdress)) 
                            : new DuplexChannelFactory<TEndPointType>(callbackObj, binding, new EndpointAddress(endPointAdress));

                        // The stored ChannelInfo lets WcfKeeper.Reinit call CreateChannel again
                        // with the same settings.
                        keeper = new WcfKeeper<TEndPointType>(pipeFactory.CreateChannel(), pipeFactory)
                        {
                            Info = new ChannelInfo
                            {
                                EndPointAdress = endPointAdress,
                                ConnectTriesCount = connectTriesCount,
                                CloseTimeout = closeTimeout,
                                ReceiveTimeout = receiveTimeout,
                                SendTimeout = sendTimeout,
                                OperationTimeout = operationTimeout,
                                TimeoutAliveCheck = info.TimeoutAliveCheck,
                                TimeoutProcessStart = info.TimeoutProcessStart,
                                MaxConnections = info.MaxConnections,
                                CallbackObj = info.CallbackObj
                            }
                        };

                        // Out parameters cannot be captured by a lambda, so the checker thread
                        // uses this local copy.
                        var wcfKeeper = keeper;

                        // Sets CheckAlive to false first, so reading Service returns the raw proxy
                        // without the keeper's own ping-and-Reinit, and then calls IsAlive.
                        // CheckAlive becomes true only if the call returns; a throw or a hang
                        // leaves it false.
                        var checkThread = new Thread(() =>
                                                                  {
                                                                      try
                                                                      {
                                                                          wcfKeeper.CheckAlive = false;
                                                                          wcfKeeper.Service.IsAlive();
                                                                          wcfKeeper.CheckAlive = true;
                                                                      }
                                                                      catch (Exception)
                                                                      {
                                                                          Thread.CurrentThread.Interrupt();
                                                                      }

                                                                  })
                                          {
                                              Name = "WcfHelper.CreateChannel.TestThread"
                                          };

                        var alive = false;
                        var sw = new Stopwatch();


                        sw.Start();
                        checkThread.Start();
                        // Bounded wait: after timeoutAliveCheck (one minute by default) the
                        // attempt counts as failed even if the call is still blocked. The result
                        // is read only after a completed join.
                        if (!checkThread.Join(timeoutAliveCheck))
                        {
                            checkThread.Interrupt();
                        }
                        else
                        {
                            alive = wcfKeeper.CheckAlive;
                        }

                        // Turns the keeper's normal alive check back on whatever the outcome,
                        // since the checker thread may have left it off.
                        wcfKeeper.CheckAlive = true;
                        sw.Stop();
                        if (!alive)
                        {
                            // Thrown into the retry catch below, not to the caller.
                            throw new TimeoutException(string.Format("Could not connect to the service at {0}.", endPointAdress));
                        }
                        // Zero keeps the channel's default operation timeout. Reading Service here
                        // passes through the keeper's alive check once more.
                        if (operationTimeout != TimeSpan.Zero) 
                            (keeper.Service as IContextChannel).OperationTimeout = operationTimeout;
                        Log.Trace("WcfHelper: Connection succesfull");
                        break;
                    }
                    catch (Exception)
                    {
                        leftTries--;

                        // Each failed attempt releases its factory and proxy before the next
                        // attempt builds new ones.
                        CloseChannel(pipeFactory);
                        if (keeper != null)
                        {
                            keeper.Close();
                        }

                        // After the last attempt the exception goes to the outer catch, which
                        // turns it into a false result. For example, with 5 tries the fifth
                        // failure rethrows after four one-second pauses.
                        if (leftTries <= 0)
                            throw;

                        Log.Trace("WcfHelper: Connection fail, try again");

                        if (pid.HasValue)
                        {
                            // GetProcessById throws ArgumentException when no process with that id
                            // is running. That exception escapes this catch and ends the retries
                            // early once the started server has died.
                            Process.GetProcessById(pid.Value);
                        }
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                CloseChannel(pipeFactory);
                if (keeper != null)
                {
                    keeper.Close();
                }

                Log.TraceException(string.Format("Error in WcfHelper.CreateChannel<{0}>", typeof(TEndPointType)), ex);
            }
            return retVal;
        }
        
        public static bool RunAndConnectService<TEndPointType>(out Process process, ProcessInfo startInfo, out WcfKeeper<TEndPointType> keeper, ChannelInfo channelInfo) where TEndPointType : class, IWcfService
        {
            TestLogger.WriteLine("RunAndConnectService<TEndPointType>");
            NetNamedPipeBinding binding;
            ChannelFactory<TEndPointType> pipeFactory;
            var result = RunAndConnectService(out process, startInfo, out keeper, out binding,
                                              out pipeFactory, channelInfo);
            TestLogger.WriteLine(String.Format("RunAndConnectService<TEndPointType> return {0}", result));

            return result;
        }

        /// <summary>
        /// Starts the server process and connects to it, restarting the pair up to
        /// startInfo.RestartProcessCount times. Each round runs the process with its own
        /// StartProcessCount retries and waits TimeoutProcessStart so the server can open its
        /// endpoint. It then calls CreateChannel with the new pid. Any failure kills the process
        /// and, after a one-second pause, starts over; the last failure makes the method return
        /// false.
        /// </summary>
        public static bool RunAndConnectService<TEndPointType>(out Process process, ProcessInfo startInfo, out WcfKeeper<TEndPointType> keeper, out NetNamedPipeBinding binding, out ChannelFactory<TEndPointType> pipeFactory, ChannelInfo channelInfo) where TEndPointType : class, IWcfService
        {
            TestLogger.WriteLine("RunAndConnectService");

            Log.Trace(String.Format("WcfHelper: Run {0} and ConnectService {1}", startInfo.ProcessStartInfo.FileName, channelInfo.EndPointAdress));
            //Чтоб не переписывать весь алгоритм
            process = null;
            keeper = null;
            binding = null;
            pipeFactory = null;
            bool retVal = true;
   
            try
            {
                // Must be at least 1 for a start to be attempted.
                int restartProcessCount = startInfo.RestartProcessCount;
                while (restartProcessCount > 0)
                {
                    try
                    {
                        if (!RunProcess(out process, startInfo.ProcessStartInfo, startInfo.StartProcessCount))
                            throw new Exception(string.Format("Could not start process {0}", startInfo.ProcessStartInfo.FileName));

                        // A fixed pause, one second by default, before the first connection
                        // attempt; CreateChannel's own retries cover a slower start.
                        Thread.Sleep(channelInfo.TimeoutProcessStart);
                        var channelExists = CreateChannel(out keeper, out binding, out pipeFactory, channelInfo, process.Id);
                        // Records the live pid, name and start settings so WcfKeeper.Reinit and
                        // Restart can find, kill or relaunch this process later.
                        keeper.StartInfo = new ProcessInfo
                                               {
                                                   Pid = process.Id,
                                                   Name = process.ProcessName,
                                                   Priority = startInfo.Priority,
                                                   StartProcessCount = startInfo.StartProcessCount,
                                                   RestartProcessCount = startInfo.RestartProcessCount,
                                                   ProcessStartInfo = startInfo.ProcessStartInfo,
                                                   SearchByName = startInfo.SearchByName,
                                                   RestartProcess = startInfo.RestartProcess
                                               };
                        if (!channelExists)
                            throw new Exception(string.Format("Could not connect to process {0}", startInfo.ProcessStartInfo.FileName));
                        
                        // Replaces the AboveNormal priority that RunProcess applied at start.
                        process.PriorityClass = startInfo.Priority;
                        break;
                    }
                    catch (Exception ex)
                    {
                        restartProcessCount--;
                        Log.TraceException(string.Format("WcfHelper: Error in RunAndConnectService RestartProcessCount = {0}", restartProcessCount), ex);
                        // Kills this round's process, if it is still running, before a new one is
                        // started.
                        ProcessKill(process);
                        if (restartProcessCount <= 0)
                            throw;
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                Log.TraceException(string.Format("Error in WcfHelper.RunService<{0}>", typeof(TEndPointType)), ex);
            }
            TestLogger.WriteLine(String.Format("RunAndConnectService return {0}", retVal));

            Log.Trace(String.Format("WcfHelper: Run {0} and ConnectService {1} Result = {2}", startInfo.ProcessStartInfo.FileName, channelInfo.EndPointAdress, retVal));
            return retVal;
        }

        /// <summary>
        /// Starts info up to startProcessCount times, sleeping a second after each Start that
        /// returns false, and applies priority to the first process that starts. An exception from
        /// Start ends the attempts at once; the method then kills what it had and returns false.
        /// </summary>
        private static bool RunProcess(out Process process, ProcessStartInfo info, int startProcessCount, ProcessPriorityClass priority = ProcessPriorityClass.AboveNormal)
        {
            Log.Trace("WcfHelper: RunProcess " + info.FileName);

            //Просто убедить компилятор, что до try он обязательно будет инициализирован
            process = null;
            bool retVal = true;
            try
            {
                bool processCreated = false; //Чтоб не переписывать весь алгоритм
                while ((!processCreated) && startProcessCount > 0)
                {
                    Log.Trace("WcfHelper: Try to start process, left attempts " + startProcessCount);
                    process = new Process {StartInfo = info};
                    // Process.Start returns false when no new process was started, for example
                    // when shell execution reuses an existing one.
                    processCreated = process.Start();

                    if (processCreated)
                    {
                        process.PriorityClass = priority;
                    }
                    else
                    {
                        Log.Trace("WcfHelper: Fail start process, try again");
                        startProcessCount--;
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                ProcessKill(process);
                Log.TraceException(string.Format("Error in WcfHelper.RunProcess Path: {0}", info.FileName), ex);
            }
            return retVal;
        }

        /// <summary>
        /// Errors from Close are logged and dropped, so cleanup does not replace the caller's
        /// exception.
        /// </summary>
        private static void CloseHost(ServiceHost host)
        {
            try
            {
                Log.Trace("WcfHelper: CloseHost ");
                if (host != null) host.Close();
            }
            catch (Exception ex)
            {
                Log.TraceException("CloseHost",ex);
            }
        }

        /// <summary>
        /// Same pattern as CloseHost, for a channel factory; null is ignored.
        /// </summary>
        private static void CloseChannel<TEndPointType>(ChannelFactory<TEndPointType> pipeFactory)
        {
            try
            {
                Log.Trace("WcfHelper: CloseChannel ");
                if (pipeFactory != null) pipeFactory.Close();
            }
            catch (Exception ex)
            {
                Log.TraceException("CloseChannel",ex);
            }
        }

        /// <summary>
        /// Kills a running process and waits up to 60 seconds for it to exit. Null or already
        /// exited processes are skipped, and errors are logged rather than thrown.
        /// </summary>
        public static void ProcessKill(Process process)
        {
            try
            {
                if (process != null && !process.HasExited)
                {
                    Log.Trace("WcfHelper: ProcessKill " + process.ProcessName + " " + process.Id);
                    process.Kill();
                    process.WaitForExit(60000);
                }
            }
            catch (Exception ex)
            {
                Log.TraceException("ProcessKill", ex);
            }
        }

    }
    
    /// <summary>
    /// Connection settings passed to CreateChannel and copied into each WcfKeeper; zero timeouts
    /// keep the binding's defaults. The constructor gives 5 attempts, a one-minute alive check, a
    /// one-second wait after process start and 200 connections.
    /// </summary>
    public class ChannelInfo
    {
        public string EndPointAdress { get; set; }
        public int ConnectTriesCount { get; set; }
        
        public TimeSpan TimeoutAliveCheck { get; set; }
        public TimeSpan TimeoutProcessStart { get; set; }

        public TimeSpan CloseTimeout { get; set; }
        public TimeSpan ReceiveTimeout { get; set; }
        public TimeSpan SendTimeout { get; set; }
        public TimeSpan OperationTimeout { get; set; }
        public int MaxConnections { get; set; }
        public object CallbackObj { get; set; }

        public ChannelInfo()
        {
            ConnectTriesCount = 5;
            TimeoutAliveCheck = new TimeSpan(0, 1, 0);
            TimeoutProcessStart = new TimeSpan(0, 0, 0, 1);

            CloseTimeout = TimeSpan.Zero;
            ReceiveTimeout = TimeSpan.Zero;
            SendTimeout = TimeSpan.Zero;
            OperationTimeout = TimeSpan.Zero;
            MaxConnections = 200;
            CallbackObj = null;
        }
    }
}
