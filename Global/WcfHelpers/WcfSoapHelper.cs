/*
 * Chooses which of three fixed service base URLs (common, US, HK) a WCF client or a raw binary
 * HTTP request should use, and fails over between them. A lazily created singleton resolves the
 * hosts' addresses and pings each server once, on first use, recording the lowest-latency one as
 * FastPingServer. GetSoapClient and GetWebRequestBinaryClient first move an endpoint that already
 * points at a known server onto that fastest one. They then probe it over HTTP and, after each
 * failure, rewrite the endpoint address to the next untried server until one answers or none
 * remain.
 */
namespace Global.WcfHelpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using NLog;

    using CyneRex.LogLibrary;

    /// <summary>
    /// The WCF soap helper.
    /// </summary>
    public class WcfSoapHelper
    {
        #region Constants and Fields

        /// <summary>
        /// The Logger object.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The _instance.
        /// </summary>
        private static readonly Lazy<WcfSoapHelper> _instance =
            new Lazy<WcfSoapHelper>(() => new WcfSoapHelper());

        #endregion

        #region Fields

        /// <summary>
        /// The common url
        /// </summary>
        private const string COMMON_URL = "https://userarea.service.example/";

        /// <summary>
        /// The us url
        /// </summary>
        private const string US_URL = "https://userarea-us.service.example/";

        /// <summary>
        /// The hk url
        /// </summary>
        private const string HK_URL = "https://userarea-hk.service.example/";

        /// <summary>
        /// The urls
        /// </summary>
        private readonly string[] _urls;


        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfSoapHelper"/> class.
        /// </summary>
        private WcfSoapHelper()
        {
            // Raises the process-wide per-host HTTP connection limit before any probe request is
            // made, e.g. 4 cores give 1000 connections.
            ServicePointManager.DefaultConnectionLimit = Environment.ProcessorCount * 250;

            // Array order is the failover order: FirstOrDefault in both client methods takes the
            // first entry that has not yet been tried.
            _urls = new[]
                        {
                            COMMON_URL,
                            US_URL,
                            HK_URL
                        };

            // Both lookups run synchronously inside the constructor, so the first access to
            // Instance blocks on DNS and ping; they catch their own exceptions, so construction
            // does not fail when the network is down.
            this.FillServerIps();
            this.FillServersPings();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static WcfSoapHelper Instance
        {
            get
            {
                // Lazy's default mode runs the constructor once even when several threads ask at
                // the same moment.
                return _instance.Value;
            }
        }


        /// <summary>
        /// Each IPv4 address is held as the uint that BitConverter makes from its four bytes in
        /// machine byte order. If a DNS lookup throws, the list keeps what earlier hosts added and
        /// the later hosts are skipped.
        /// </summary>
        public List<uint> ServersIps { get; private set; }

        /// <summary>
        /// Round-trip times in milliseconds, with long.MaxValue marking an unreachable server. The
        /// US entry is removed whenever the common server answered.
        /// </summary>
        public Dictionary<string, long> ServersPings { get; private set; }

        /// <summary>
        /// Stays null when no server answered the ping or the ping pass failed; the client methods
        /// then keep the configured endpoint.
        /// </summary>
        public string FastPingServer { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The get soap client.
        /// </summary>
        /// <param name="client">
        /// The client.
        /// </param>
        /// <typeparam name="T">
        /// </typeparam>
        /// <returns>
        /// The <see cref="ClientBase"/>.
        /// </returns>
        public ClientBase<T> GetSoapClient<T>(ClientBase<T> client) where T : class
        {
            Dictionary<string, List<string>> usedUrls = new Dictionary<string, List<string>>();

            bool isHk = false;

            try
            {
                var endpointServerUrl = client.Endpoint.Address.Uri.OriginalString.Replace(client.Endpoint.Address.Uri.AbsolutePath, "/");
                if (_urls.Contains(endpointServerUrl) && FastPingServer != null)
                {
                    // Records whether the endpoint was configured for HK, because that decides
                    // below whether HK may ever be used as a fallback.
                    isHk = endpointServerUrl.Equals(HK_URL);
                    var fastUrl = FastPingServer;
                    Log.Trace($"Using {fastUrl} for {client.Endpoint.Name} by ping");
                    // Keeps the service path, identity and headers and swaps only the scheme and
                    // host part. The client passed in is changed in place.
                    client.Endpoint.Address = new EndpointAddress(new Uri(fastUrl.TrimEnd('/') + client.Endpoint.Address.Uri.AbsolutePath), client.Endpoint.Address.Identity, client.Endpoint.Address.Headers);
                }
            }
            catch (Exception ex)
            {
                Log.DebugException("Get min ping server error", ex);
            }

            while (true)
            {
                var endPoint = client.Endpoint;
                // Tried URLs are tracked per endpoint name; within one call the endpoint name does
                // not change, so this holds a single list.
                if (!usedUrls.ContainsKey(endPoint.Name))
                {
                    usedUrls.Add(endPoint.Name, new List<string>());
                }
                var uri = endPoint.Address.Uri;
                var soapUrl = uri.OriginalString.Replace(uri.AbsolutePath, "/");
                // Unless HK was configured or is the current target, HK is marked as tried up
                // front so it is never picked as a fallback. Example: endpoint configured for
                // common with US fastest gives [HK, US]; if US fails, common is tried next; if
                // that also fails, no URL is left and the call throws.
                if (!isHk && !soapUrl.Equals(HK_URL) && !usedUrls[endPoint.Name].Contains(HK_URL))
                {
                    usedUrls[endPoint.Name].Add(HK_URL);
                }
                if (!usedUrls[endPoint.Name].Contains(soapUrl))
                {
                    usedUrls[endPoint.Name].Add(soapUrl);
                }
                
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(uri);
                    request.KeepAlive = false;
                    var soapClientTimeout = endPoint.Binding.OpenTimeout;
                    Log.Trace($"Using timeoute {soapClientTimeout.TotalMilliseconds} for {uri}");
                    // Caps the probe timeout at 20 seconds, e.g. an OpenTimeout of one minute
                    // becomes 20000 ms.
                    request.Timeout = Convert.ToInt32(Math.Min(soapClientTimeout.TotalMilliseconds, 20000));

                    // A plain GET on the service URI serves only as a reachability check.
                    // HttpWebRequest throws for error status codes, so the StatusCode check below
                    // catches success codes other than 200.
                    var webResponse = (HttpWebResponse)request.GetResponse();
                    webResponse.Close();

                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception(webResponse.StatusCode.ToString());
                    }

                    // The returned object is the same client passed in, now pointing at the server
                    // that answered.
                    return client;
                }
                catch (Exception ex)
                {
                    Log.DebugException($"Connection to {uri} failed", ex);
                    Log.Debug($"Urls: {string.Join(Environment.NewLine, _urls)}\r\nUsed urls {string.Join(Environment.NewLine, new[] { PrintUsedUrls(usedUrls) })}");

                    // Each failure either moves to a URL not yet tried or throws, so the loop runs
                    // at most once per known URL.
                    var url = _urls.FirstOrDefault(o => !usedUrls[endPoint.Name].Contains(o));

                    if (string.IsNullOrEmpty(url))
                    {
                        throw new Exception(string.Format("All soap servers are not availiable for {0}", endPoint.Name));
                    }

                    endPoint.Address = new EndpointAddress(new Uri(url.TrimEnd('/') + uri.AbsolutePath), endPoint.Address.Identity, endPoint.Address.Headers);
                    continue;
                }
            }
        }

        public Tuple<HttpWebRequest, string> GetWebRequestBinaryClient<T>(ClientBase<T> client, string serviceName) where T : class
        {
            Dictionary<string, List<string>> usedUrls = new Dictionary<string, List<string>>();
            bool isHk = false;

            try
            {
                var endpointServerUrl = client.Endpoint.Address.Uri.OriginalString.Replace(client.Endpoint.Address.Uri.AbsolutePath, "/");
                if (_urls.Contains(endpointServerUrl) && FastPingServer != null)
                {
                    isHk = endpointServerUrl.Equals(HK_URL);
                    var fastUrl = FastPingServer;
                    Log.Trace($"Using {fastUrl} for {client.Endpoint.Name} by ping");
                    client.Endpoint.Address = new EndpointAddress(new Uri(fastUrl.TrimEnd('/') + client.Endpoint.Address.Uri.AbsolutePath), client.Endpoint.Address.Identity, client.Endpoint.Address.Headers);
                }
            }
            catch (Exception ex)
            {
                Log.DebugException("Get min ping server error", ex);
            }

            while (true)
            {
                var endPoint = client.Endpoint;
                if (!usedUrls.ContainsKey(endPoint.Name))
                {
                    usedUrls.Add(endPoint.Name, new List<string>());
                }
                var uri = endPoint.Address.Uri;
                var soapUrl = uri.OriginalString.Replace(uri.AbsolutePath, "/");
                if (!isHk && !soapUrl.Equals(HK_URL) && !usedUrls[endPoint.Name].Contains(HK_URL))
                {
                    usedUrls[endPoint.Name].Add(HK_URL);
                }
                if (!usedUrls[endPoint.Name].Contains(soapUrl))
                {
                    usedUrls[endPoint.Name].Add(soapUrl);
                }
                var url = new Uri($"{soapUrl}Binary/{serviceName}");
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.KeepAlive = true;
                    request.ServicePoint.Expect100Continue = false;
                    var soapClientTimeout = endPoint.Binding.OpenTimeout;
                    Log.Trace($"Using timeoute {soapClientTimeout.TotalMilliseconds} for {url}");
                    // The timeout is capped only by int.MaxValue, so a very large OpenTimeout
                    // still converts without overflow.
                    request.Timeout = Convert.ToInt32(Math.Min(soapClientTimeout.TotalMilliseconds, int.MaxValue));

                    var webResponse = (HttpWebResponse)request.GetResponse();
                    string responseString = string.Empty;
                    using (var stream = webResponse.GetResponseStream())
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                            {
                                // The probe response body is decoded as UTF-8 and handed back to
                                // the caller unchanged.
                                responseString = reader.ReadToEnd();
                            }
                        }
                    }
                    webResponse.Close();
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        // A fresh request is needed because the probe request has already been
                        // sent; the caller must write the POST body and read the response itself.
                        var getBinaryRequest = (HttpWebRequest)WebRequest.Create(url);
                        getBinaryRequest.KeepAlive = false;
                        getBinaryRequest.Timeout = Convert.ToInt32(Math.Min(soapClientTimeout.TotalMilliseconds, int.MaxValue));
                        getBinaryRequest.Method = "POST";
                        return new Tuple<HttpWebRequest, string>(getBinaryRequest, responseString);
                    }

                    request.Abort();
                    throw new Exception(webResponse.StatusCode.ToString());
                }
                catch (Exception ex)
                {
                    Log.DebugException($"Connection to {url} failed", ex);
                    Log.Debug($"Urls: {string.Join(Environment.NewLine, _urls)}\r\nUsed urls {string.Join(Environment.NewLine, new[] { PrintUsedUrls(usedUrls) })}");

                    var newUrl = _urls.FirstOrDefault(o => !usedUrls[endPoint.Name].Contains(o));

                    if (string.IsNullOrEmpty(newUrl))
                    {
                        throw new Exception($"All binary servers are not availiable for {endPoint.Name}");
                    }

                    // The endpoint keeps its own service path, not the Binary path; the next
                    // iteration rebuilds the Binary URL from the new base.
                    endPoint.Address = new EndpointAddress(new Uri(newUrl.TrimEnd('/') + uri.AbsolutePath), endPoint.Address.Identity, endPoint.Address.Headers);
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds one line per endpoint name listing the URLs tried for it, joined by " ; ", for
        /// the debug log.
        /// </summary>
        private static string PrintUsedUrls(Dictionary<string, List<string>> usedUrls)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, List<string>> pair in usedUrls)
            {
                builder.AppendFormat("Key: {0} Values: {1} \r\n", pair.Key, string.Join(" ; ", pair.Value));
            }

            return builder.ToString();
        }

        private void FillServerIps()
        {
            try
            {
                ServersIps = new List<uint>();

                var commonServerUrl = new Uri(COMMON_URL);
                var commonServerHostEntry = System.Net.Dns.GetHostEntry(commonServerUrl.DnsSafeHost);
                AddServerIps(commonServerHostEntry);

                var usServerUrl = new Uri(US_URL);
                var usServerHostEntry = System.Net.Dns.GetHostEntry(usServerUrl.DnsSafeHost);
                AddServerIps(usServerHostEntry);

                var hkServerUrl = new Uri(HK_URL);
                var hkServerHostEntry = System.Net.Dns.GetHostEntry(hkServerUrl.DnsSafeHost);
                AddServerIps(hkServerHostEntry);
            }
            catch (Exception ex)
            {
                Log.DebugException("Error in WcfSoapHelper.FillServerIps", ex);
            }
        }

        private void FillServersPings()
        {
            try
            {
                Log.Trace("FillServersPings begin");

                ServersPings = new Dictionary<string, long>();

                // Pings run concurrently, and the lock is needed because Dictionary is not
                // thread-safe for concurrent Add.
                Parallel.ForEach(
                    _urls,
                    server =>
                        {
                            long ping = GetPing(server);
                            Log.Trace("FillServersPings: {0} ping {1}", server, ping);
                            lock (ServersPings)
                            {
                                ServersPings.Add(server, ping);
                            }
                        });

                // When the common server answers, US is dropped from the candidates, so it can
                // only become FastPingServer while common is unreachable.
                if (ServersPings[COMMON_URL] != long.MaxValue)
                {
                    ServersPings.Remove(US_URL);
                }
                else
                {
                    Log.Trace("FillServersPings: {0} is not available", COMMON_URL);
                }

                // Chooses the lowest round-trip time; if every value is long.MaxValue, no server
                // answered and FastPingServer stays null.
                KeyValuePair<string, long> minPingServer = ServersPings.OrderBy(l => l.Value).First();
                if (minPingServer.Value != long.MaxValue)
                {
                    FastPingServer = minPingServer.Key;
                    Log.Trace("FillServersPings: FastPingServer is {0}", FastPingServer);
                }
                else
                {
                    Log.Trace("FillServersPings: FastPingServer was not found");
                }

                Log.Trace("FillServersPings end");
            }
            catch (Exception ex)
            {
                Log.DebugException("Error in WcfSoapHelper.FillServersPings", ex);
            }
        }

        /// <summary>
        /// Returns the ICMP round-trip time in milliseconds to the URL's host, or long.MaxValue
        /// when the ping fails or throws, so unreachable servers always sort last.
        /// </summary>
        private long GetPing(string url)
        {
            try
            {
                Uri serverUri = new Uri(url);

                Ping ping = new Ping();
                PingReply pingReply = ping.Send(serverUri.Host);
                if (pingReply == null || pingReply.Status != IPStatus.Success)
                {
                    return long.MaxValue;
                }

                return pingReply.RoundtripTime;
            }
            catch (Exception ex)
            {
                Log.TraceException($"GetPing problem ({url})", ex);
                return long.MaxValue;
            }
        }

        private void AddServerIps(System.Net.IPHostEntry hostEntry)
        {
            foreach (var ip in hostEntry.AddressList)
            {
                // BitConverter reads the first four address bytes, which is the whole address for
                // IPv4; duplicates shared between hosts are stored once.
                var ipUintValue = BitConverter.ToUInt32(ip.GetAddressBytes(), 0);

                if (!ServersIps.Contains(ipUintValue))
                {
                    ServersIps.Add(ipUintValue);
                }
            }
        }
        #endregion
    }
}
