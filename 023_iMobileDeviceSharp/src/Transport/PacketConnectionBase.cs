/*
 * Base for packet connections layered on a stream connection. SendAsync and ReceiveAsync forward
 * straight to the subclass's core methods, and Closed re-raises the stream's Closed event with
 * this object as sender. The base owns the stream connection and disposes it on Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Transport
{
	public abstract class PacketConnectionBase<T> : IPacketConnection<T>
	{
		protected IStreamConnection StreamConnection
		{
			get;
			private set;
		}

		public bool IsConnected
		{
			get
			{
				return StreamConnection.IsConnected;
			}
		}

		#region Events
		public event EventHandler Closed;

		#endregion

		protected PacketConnectionBase(IStreamConnection streamConnection)
		{
			this.StreamConnection = streamConnection;
			this.StreamConnection.Closed += this.OnStreamConnectionClosed;
		}

		#region IPacketConnection Members

		public Task SendAsync(T packet)
		{
			return this.SendCoreAsync(packet);
		}

		public Task<T> ReceiveAsync()
		{
			return this.ReceiveCoreAsync();
		}
		#endregion
		
		protected abstract Task SendCoreAsync(T packet);

		protected abstract Task<T> ReceiveCoreAsync();

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.StreamConnection.Dispose();
			}
		}

		#endregion

		#region Event-related Methods

		private void OnStreamConnectionClosed(object sender, EventArgs e)
		{
			this.RaiseClosed();
		}

		private void RaiseClosed()
		{
			// Copying the delegate to a local first avoids a race where the last handler
			// unsubscribes between the null check and the call.
			EventHandler handler = this.Closed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
