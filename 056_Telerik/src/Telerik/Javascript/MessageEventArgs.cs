using System;

namespace Telerik.Javascript
{
	/// <summary>
	/// Carries a message a script wrote to the system console.
	/// </summary>
	public class MessageEventArgs : EventArgs
	{
		public MessageEventArgs(String message)
		{
			this.Message = message;
		}

		public String Message
		{
			get;
			private set;
		}
	}
}
