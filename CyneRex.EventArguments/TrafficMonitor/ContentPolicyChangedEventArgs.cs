/*
 * Reports a policy string together with its list of domain rules. This class has no DataContract
 * attribute, unlike the rule type it holds.
 */
using System;
using System.Collections.Generic;

namespace CyneRex.EventArguments.TrafficMonitor
{
	public class ContentPolicyChangedEventArgs : EventArgs
	{
		public string Policy { get; set; }

		public List<DomainSettings> Rules { get; set; }

		public ContentPolicyChangedEventArgs(string policy, List<DomainSettings> rules)
		{
			this.Policy = policy;
			this.Rules = rules;
		}
	}
}
