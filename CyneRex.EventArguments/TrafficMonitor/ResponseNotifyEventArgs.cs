/*
 * Carries the outcome of one response, with its body kept as raw bytes and its headers and cookies
 * as text. All values are stored exactly as given.
 */
using System;

namespace CyneRex.EventArguments.TrafficMonitor
{
	public class ResponseNotifyEventArgs : EventArgs
	{
		public int Index { get; set; }

		public uint Result { get; set; }

		public string ResponseHeaders { get; set; }

		public byte[] ResponseBody { get; set; }

		public string ResponseCookies { get; set; }

		public ResponseNotifyEventArgs(int index, uint result, string responseHeaders, byte[] responseBody, string responseCookies)
		{
			this.Index = index;
			this.Result = result;
			this.ResponseHeaders = responseHeaders;
			this.ResponseBody = responseBody;
			this.ResponseCookies = responseCookies;
		}
	}
}
