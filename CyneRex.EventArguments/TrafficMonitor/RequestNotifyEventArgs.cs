/*
 * Carries the details of one request as passed, with no checks or conversion. Its headers, body
 * and cookies are held as strings, and its Index is an int.
 */
using System;

namespace CyneRex.EventArguments.TrafficMonitor
{
	public class RequestNotifyEventArgs : EventArgs
	{
		public int Index { get; set; }

		public double Time { get; set; }

		public string Method { get; set; }

		public string Url { get; set; }

		public string Domain { get; set; }

		public string Query { get; set; }

		public string RequestHeaders { get; set; }

		public string RequestBody { get; set; }

		public string RequestCookies { get; set; }

		public RequestNotifyEventArgs(int index, double time, string method, string url, string domain, string query, string requestHeaders, string requestBody, string requestCookies)
		{
			this.Index = index;
			this.Time = time;
			this.Method = method;
			this.Url = url;
			this.Domain = domain;
			this.Query = query;
			this.RequestHeaders = requestHeaders;
			this.RequestBody = requestBody;
			this.RequestCookies = requestCookies;
		}
	}
}
