/*
 * Exercises the WCF helpers: hosting a service over named pipes, refusing a host whose endpoints
 * cannot resolve, a keeper that ends a worker process once its channel stops answering, picking a
 * SOAP client, and pinging an address with nothing listening. Small service types supply a channel
 * that always answers and one that is always faulted. The constructor loads a fresh settings copy,
 * and xUnit builds a new instance for each test.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using CyneRex.InterfacesLibrary;
using Global;
using Global.WcfHelpers;
using Xunit;

namespace Tests.Global
{
    /// <summary>
    /// ServiceHost needs InstanceContextMode.Single to host a ready-made instance such as the one
    /// passed in HostObj.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AliveService : IWcfService
    {
        public bool IsAlive()
        {
            return true;
        }
    }

    /// <summary>
    /// A channel that is always Faulted and whose IsAlive throws CommunicationException; its other
    /// members do nothing.
    /// </summary>
    public class DeadService : IWcfService, ICommunicationObject
    {
        public bool IsAlive() { throw new CommunicationException("gone"); }
        public CommunicationState State { get { return CommunicationState.Faulted; } }
        public event EventHandler Closed { add { } remove { } }
        public event EventHandler Closing { add { } remove { } }
        public event EventHandler Faulted { add { } remove { } }
        public event EventHandler Opened { add { } remove { } }
        public event EventHandler Opening { add { } remove { } }
        public void Abort() { }
        public void Close() { }
        public void Close(TimeSpan timeout) { }
        public IAsyncResult BeginClose(AsyncCallback callback, object state) { return null; }
        public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state) { return null; }
        public void EndClose(IAsyncResult result) { }
        public void Open() { }
        public void Open(TimeSpan timeout) { }
        public IAsyncResult BeginOpen(AsyncCallback callback, object state) { return null; }
        public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { return null; }
        public void EndOpen(IAsyncResult result) { }
    }

    /// <summary>
    /// ClientBase's constructors are protected, so this subclass exposes the one taking a binding
    /// and an address.
    /// </summary>
    public class SoapClient : ClientBase<IWcfService>
    {
        public SoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress address) : base(binding, address) { }
    }

    public class WcfTests
    {
        public WcfTests()
        {
            GlobalSettings.Load(SettingsTests.CopyOfShipped());
        }

        [Fact]
        public void NamedPipeHostOpensWithOneEndpointPerAddress()
        {
            ServiceHost host;
            NetNamedPipeBinding binding;
            var info = new HostInfo
            {
                HostObj = new AliveService(),
                HostAdresses = new[] { new Uri("net.pipe://localhost/global-tests-" + Guid.NewGuid().ToString("N")) },
                EndPointType = typeof(IWcfService),
                EndPointAdresses = new[] { "alive", "alive2" },
                MaxConnections = 7,
                SendTimeout = TimeSpan.FromSeconds(3)
            };

            // Two relative endpoint addresses under one base address give two endpoints, and the
            // binding takes MaxConnections and SendTimeout from HostInfo.
            Assert.True(WcfHelper.CreateHost(out host, out binding, info));
            try
            {
                Assert.Equal(CommunicationState.Opened, host.State);
                Assert.Equal(2, host.Description.Endpoints.Count);
                Assert.Equal(10485760, binding.MaxReceivedMessageSize);
                Assert.Equal(7, binding.MaxConnections);
                Assert.Equal(TimeSpan.FromSeconds(3), binding.SendTimeout);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void RelativeEndpointWithoutBaseAddressIsNotOpened()
        {
            ServiceHost host;
            var info = new HostInfo
            {
                HostObj = new AliveService(),
                EndPointType = typeof(IWcfService),
                EndPointAdresses = new[] { "alive" }
            };
            // Without a base address the relative endpoint cannot resolve. CreateHost returns
            // false but still assigns a host, which is left unopened.
            Assert.False(WcfHelper.CreateHost(out host, info));
            Assert.NotEqual(CommunicationState.Opened, host.State);
        }

        [Fact]
        public void KeeperKillsTheWorkerThatStopsAnswering()
        {
            // A sleep process acts as the worker whose pid the keeper watches.
            var worker = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
            try
            {
                // One connect try and a 2 s alive check against the faulted channel should make
                // the keeper end the pid in StartInfo within the 10 s wait.
                var keeper = new WcfKeeper<IWcfService>(new DeadService(), null)
                {
                    Info = new ChannelInfo { EndPointAdress = "net.pipe://localhost/global-tests-none", ConnectTriesCount = 1, TimeoutAliveCheck = TimeSpan.FromSeconds(2) },
                    StartInfo = new ProcessInfo { Pid = worker.Id, RestartProcess = true }
                };

                Assert.NotNull(keeper.Service);
                Assert.True(worker.WaitForExit(10000));
            }
            finally
            {
                // Kills the sleep process if the keeper did not.
                if (!worker.HasExited) worker.Kill();
            }
        }

        [Fact]
        public void SoapServerWithAnInfiniteOpenTimeoutIsChosen()
        {
            var url = "http://127.0.0.1:" + new Random().Next(20000, 60000) + "/";
            using (var listener = new System.Net.HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // The listener answers only the first request, with an empty response.
                listener.BeginGetContext(r => listener.EndGetContext(r).Response.Close(), null);
                var client = new SoapClient(new BasicHttpBinding { OpenTimeout = TimeSpan.MaxValue }, new EndpointAddress(url + "Service.svc"));
                // A client whose OpenTimeout is TimeSpan.MaxValue is returned as the same object.
                Assert.Same(client, WcfSoapHelper.Instance.GetSoapClient(client));
            }
        }

        [Fact]
        public void PingOfAMissingServiceIsFalse()
        {
            // With nothing listening on that pipe, Ping returns false instead of throwing.
            Assert.False(WcfHelper.Ping<IWcfService>("net.pipe://localhost/global-tests-none", 1000));
        }
    }
}
