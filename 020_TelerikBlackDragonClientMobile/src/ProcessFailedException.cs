/*
 * An exception carrying a message and, optionally, the exception that caused it.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile
{
	public class ProcessFailedException : Exception
	{
		public ProcessFailedException(string message) : base(message)
		{
		}

		public ProcessFailedException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
