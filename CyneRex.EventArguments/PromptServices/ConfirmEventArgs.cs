/*
 * Carries a single yes/no answer as a serializable event argument.
 */
using System;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.PromptServices
{
	[DataContract]
	public class ConfirmEventArgs : EventArgs
	{
		[DataMember]
		public bool Answer { get; set; }

		public ConfirmEventArgs(bool answer)
		{
			this.Answer = answer;
		}
	}
}
