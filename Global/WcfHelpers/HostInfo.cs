/*
 * Settings for a WCF host: host addresses, host type and object, endpoint type and addresses,
 * three timeouts and a connection limit.
 */
using System;

namespace Global.WcfHelpers
{
    public class HostInfo
    {
        public Uri[] HostAdresses { get; set; }
        public Type HostType { get; set; }
        public object HostObj { get; set; }

        public Type EndPointType { get; set; }
        public string[] EndPointAdresses { get; set; }

        public TimeSpan CloseTimeout { get; set; }
        public TimeSpan ReceiveTimeout { get; set; }
        public TimeSpan SendTimeout { get; set; }
        public int MaxConnections { get; set; }

        /// <summary>
        /// The address arrays start empty rather than null, so callers can loop over them without a
        /// null check.
        /// </summary>
        public HostInfo()
        {
            HostAdresses = new Uri[0];
            EndPointAdresses = new string[0];

            CloseTimeout = TimeSpan.Zero;
            ReceiveTimeout = TimeSpan.Zero;
            SendTimeout = TimeSpan.Zero;
            MaxConnections = 200;
        }
    }
}
