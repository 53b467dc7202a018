/*
 * Decides whether a URL falls under one domain rule. A rule matches either by host suffix or by a
 * regular expression applied to the whole URL.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace CyneRex.EventArguments.TrafficMonitor
{
	[DataContract]
	public class DomainSettings
	{
		/// <summary>
		/// Built from Domain on first regex use and then reused. Later changes to Domain or IsRegex
		/// do not rebuild it, and it is not serialized.
		/// </summary>
		private Regex _regex;

		[DataMember]
		public string Domain { get; set; }

		[DataMember]
		public bool IsRegex { get; set; }

		public bool IsMatch(string url)
		{
			if (!this.IsRegex)
			{
				string host = (new Uri(url)).Host;
				return host.EndsWith(this.Domain);
			}
			if (this._regex == null)
			{
				this._regex = new Regex(this.Domain);
			}
			return this._regex.IsMatch(url);
		}
	}
}
