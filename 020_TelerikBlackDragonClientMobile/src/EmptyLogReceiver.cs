/*
 * A log receiver that never raises LogReceived; Close and Dispose do nothing.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile
{
	public class EmptyLogReceiver : ILogReceiver
	{
		public event EventHandler<MobileLogEventArgs> LogReceived;

		public void Close()
		{
		}

		public void Dispose()
		{
		}
	}
}
