/*
 * Wraps a WCF proxy and its channel factory, so each read of Service first pings the server with
 * IsAlive and, if that throws, rebuilds the connection in Reinit before returning the proxy.
 * Reinit picks one of three paths. With no ProcessInfo it only reconnects, and with RestartProcess
 * off it reconnects without touching the process. Otherwise it looks the process up and relaunches
 * it through WcfHelper.RunAndConnectService if it is gone, or reconnects and kills it on failure.
 * Service, Restart, Close and Clone lock the instance, and Reinit runs inside those locks.
 */
using System;
using System.ServiceModel;
using CyneRex.InterfacesLibrary;

namespace Global.WcfHelpers
{
    using NLog;
    public class WcfKeeper<T> : ICloneable where T : class, IWcfService
    {
        public delegate void ActionBeforeConnect(WcfKeeper<T> service);
        public delegate void ActionAfterConnect(WcfKeeper<T> service);
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private T _service;
        private ChannelFactory<T> _pipeFactory;
        
        public WcfKeeper(T service, ChannelFactory<T> pipeFactory)
        {
            _service = service;
            _pipeFactory = pipeFactory;
            _skipAliveCheck = false;
        }

        /// <summary>
        /// Each read makes one IsAlive round trip unless CheckAlive is off. On failure Reinit runs
        /// under the same lock, so concurrent readers wait for the reconnect. If Reinit fails, the
        /// old proxy is returned.
        /// </summary>
        public T Service
        {
            get
            {
                lock (this)
                {
                    if (!_skipAliveCheck)
                    {
                        try
                        {
                            _service.IsAlive();
                        }
                        catch (Exception)
                        {
                            Log.Trace("WcfKeeper: Reinit " + typeof (T));
                            Reinit();
                        }

                    }
                    return _service;

                }
            }
        }

        /// <summary>
        /// Попытаться убить и перезапустить процесс из объекта StartInfo
        /// </summary>
        public void Restart()
        {
            // Needs StartInfo, as set by RunAndConnectService. A process missing under the
            // recorded pid becomes null, which ProcessKill skips. Reinit then follows its usual
            // paths, relaunching the server if RestartProcess is on and it is gone.
            lock (this)
            {
                Log.Trace("WcfKeeper: Restart pid " + StartInfo.Pid);

                System.Diagnostics.Process process;
                try
                {
                    process = System.Diagnostics.Process.GetProcessById(StartInfo.Pid);
                }
                catch (Exception)
                {
                    process = null;
                }

                WcfHelper.ProcessKill(process);
                Reinit();
            }
        }

        /// <summary>
        /// Closes the factory, then the proxy, falling back to Abort when Close throws; an
        /// exception from Abort is wrapped and rethrown. The fields are cleared in finally either
        /// way. A later Service read then fails its ping on the null proxy and reconnects through
        /// Reinit.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                try
                {
                    try {
                        if (_pipeFactory != null)
                            _pipeFactory.Close();
                    }
                    catch
                    {
                        if (_pipeFactory != null)
                            _pipeFactory.Abort();
                    }

                    try
                    {
                        if (_service != null)
                            (_service as ICommunicationObject).Close();
                    }
                    catch
                    {
                        if (_service != null)
                            (_service as ICommunicationObject).Abort();
                    }
                }
                catch (Exception exc)
                {
                    throw new Exception(string.Format("Could not close service with type {0}", typeof(T)), exc);
                }
                finally
                {
                    _service = default(T);
                    _pipeFactory = null;
                }
            }
        }

        /// <summary>
        /// Settings that Reinit reuses to reconnect; CreateChannel fills them in.
        /// </summary>
        public ChannelInfo Info { get; set; }
        /// <summary>
        /// Its presence lets Reinit and Restart manage the server process, and Reinit updates its
        /// Pid after a relaunch.
        /// </summary>
        public ProcessInfo StartInfo { get; set; }

        /// <summary>
        /// Reinit calls BeforeConnect before any reconnect attempt and AfterConnect after a
        /// reconnect that did not throw. The RestartProcess-off branch returns before AfterConnect.
        /// </summary>
        public ActionAfterConnect AfterConnect { get; set; }
        public ActionBeforeConnect BeforeConnect { get; set; }

        /// <summary>
        /// While true, the Service getter returns the stored proxy without pinging or reinit;
        /// Reinit sets it so reading newKeeper.Service does not start a nested reconnect.
        /// </summary>
        private bool _skipAliveCheck;
        /// <summary>
        /// True makes Service ping before returning. False returns the stored proxy as is, which
        /// CreateChannel relies on while it runs its own bounded IsAlive check.
        /// </summary>
        public bool CheckAlive
        {
            get { return !_skipAliveCheck; }
            set { _skipAliveCheck = !value; }
        }

        /// <summary>
        /// The copy shares the same proxy and factory objects, so closing either keeper closes the
        /// channel for both. The hooks, Info and StartInfo are shared by reference.
        /// </summary>
        public object Clone()
        {
            lock (this)
            {
                try
                {
                    _skipAliveCheck = true;
                    return new WcfKeeper<T>(_service, _pipeFactory)
                    {
                        AfterConnect = AfterConnect,
                        BeforeConnect = BeforeConnect,
                        Info = Info,
                        StartInfo = StartInfo
                    };
                }
                finally
                {
                    _skipAliveCheck = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the connection and swaps the new proxy and factory into this keeper. Every
        /// exception, including those from the hooks, is logged at debug level and swallowed,
        /// leaving the previous proxy in place.
        /// </summary>
        private void Reinit()
        {
            try
            {
                Log.Trace("WcfKeeper: Reinit start ");

                if (BeforeConnect != null)
                {
                    Log.Trace("WcfKeeper: Reinit BeforeConnect ");
                    BeforeConnect(this);
                }

                WcfKeeper<T> newKeeper;
                ChannelFactory<T> pipeFactory;
                NetNamedPipeBinding binding;
                if (StartInfo != null)
                {
                    // Reconnects without touching the process and returns before AfterConnect;
                    // when CreateChannel fails, the proxy stays unchanged.
                    if (StartInfo != null && !StartInfo.RestartProcess)
                    {
                        Log.Trace("WcfKeeper: Skip reinit start ");

                        if (WcfHelper.CreateChannel(out newKeeper, out binding, out pipeFactory, Info))
                        {
                            try
                            {
                                // This flag belongs to this keeper; newKeeper.Service still runs
                                // newKeeper's own alive check.
                                _skipAliveCheck = true;
                                _service = newKeeper.Service;
                                _pipeFactory = pipeFactory;
                            }
                            finally
                            {
                                _skipAliveCheck = false;
                            }
                        }
                        return;
                    }


                    System.Diagnostics.Process process;
                    // A name search takes the first process with that name, which may be another
                    // instance. An empty result throws IndexOutOfRangeException and counts as not
                    // found.
                    if (StartInfo.SearchByName)
                    {
                        try
                        {
                            var processes = System.Diagnostics.Process.GetProcessesByName(StartInfo.Name);
                            process = processes[0];

                            Log.Trace("WcfKeeper: Reinit found process by name " + StartInfo.Name);
                        }
                        catch (Exception)
                        {
                            process = null;
                            Log.Trace("WcfKeeper: Reinit couldnt find process by name " + StartInfo.Name);
                        }
                    }
                    else
                    {
                        try
                        {
                            process = System.Diagnostics.Process.GetProcessById(StartInfo.Pid);
                            Log.Trace("WcfKeeper: Reinit found process by id " + StartInfo.Pid);
                        }
                        catch (Exception)
                        {
                            process = null;
                            Log.Trace("WcfKeeper: Reinit couldnt find process by id " + StartInfo.Pid);
                        }
                    }

                    // A vanished or exited server is relaunched with the saved start settings; a
                    // running one only gets a fresh channel.
                    if (process == null || process.HasExited)
                    {
                        int oldPid = StartInfo.Pid;

                        if (WcfHelper.RunAndConnectService(out process, StartInfo, out newKeeper, out binding, out pipeFactory, Info))
                        {
                            try
                            {
                                _skipAliveCheck = true;
                                _service = newKeeper.Service;
                                _pipeFactory = pipeFactory;
                            }
                            finally
                            {
                                _skipAliveCheck = false;

                                // Records the new pid, so a later Restart or Reinit looks up the
                                // relaunched process.
                                StartInfo.Pid = newKeeper.StartInfo.Pid;
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("Could not restart service 1 with type {0}", typeof(T)));
                        }
                        Log.Trace("Process {0} restart to {1}, service type is {2}", oldPid, StartInfo.Pid, typeof(T));
                    }
                    else
                    {
                        if (WcfHelper.CreateChannel(out newKeeper, out binding, out pipeFactory, Info))
                        {
                            try
                            {
                                _skipAliveCheck = true;
                                _service = newKeeper.Service;
                                _pipeFactory = pipeFactory;
                            }
                            finally
                            {
                                _skipAliveCheck = false;
                            }
                        }
                        else
                        {
                            // A running process that refuses a connection is killed, so the next
                            // Reinit normally takes the relaunch branch; the exception below is
                            // swallowed by Reinit's catch.
                            WcfHelper.ProcessKill(process);
                            throw new Exception(string.Format("Could not restart service 2 with type {0}", typeof(T)));
                        }
                    }
                }
                else
                {
                    // No ProcessInfo, as for keepers made by CreateChannel directly, so only a new
                    // channel is tried.
                    if (WcfHelper.CreateChannel(out newKeeper, out binding, out pipeFactory, Info))
                    {
                        try
                        {
                            _skipAliveCheck = true;
                            _service = newKeeper.Service;
                            _pipeFactory = pipeFactory;
                        }
                        finally
                        {
                            _skipAliveCheck = false;
                        }

                    }
                    else
                    {
                        throw new Exception(string.Format("Could not restart service 3 with type {0}", typeof(T)));
                    }
                }

                if (AfterConnect != null)
                {
                    Log.Trace("WcfKeeper: Reinit AfterConnect ");
                    AfterConnect(this);
                }
            }
            catch (Exception ex)
            {
                // Errors end here, so the Service getter returns the old proxy and the next read
                // tries again.
                Log.DebugException(string.Format("Error in WcfKeeper<{0}>.Reinit()", typeof(T)), ex);
            }
        }


    }
}
