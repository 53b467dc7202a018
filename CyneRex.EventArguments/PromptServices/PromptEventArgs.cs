/*
 * Carries a text value and a yes/no answer as a serializable event argument, stored exactly as
 * passed.
 */
using System;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.PromptServices
{
	[DataContract]
	public class PromptEventArgs : EventArgs
	{
		[DataMember]
		public string Text { get; set; }

		[DataMember]
		public bool Answer { get; set; }

		public PromptEventArgs(string text, bool answer)
		{
			this.Answer = answer;
			this.Text = text;
		}
	}
}
