/*
 * Carries a login, a password and a yes/no answer as a serializable event argument. The
 * constructor stores all three unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace CyneRex.EventArguments.PromptServices
{
	[DataContract]
	public class PromptLoginAndPasswordEventArgs : EventArgs
	{
		[DataMember]
		public string Login { get; set; }

		[DataMember]
		public string Password { get; set; }

		[DataMember]
		public bool Answer { get; set; }

		public PromptLoginAndPasswordEventArgs(string login, string password, bool answer)
		{
			this.Login = login;
			this.Password = password;
			this.Answer = answer;
		}
	}
}
