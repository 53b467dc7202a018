/*
 * Carries two strings, Result and Answer, as a serializable event argument; the constructor stores
 * both unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.PromptServices
{
	[DataContract]
	public class OpenDialogEventArgs : EventArgs
	{
		[DataMember]
		public string Result { get; set; }

		[DataMember]
		public string Answer { get; set; }

		public OpenDialogEventArgs(string result, string answer)
		{
			this.Result = result;
			this.Answer = answer;
		}
	}
}
