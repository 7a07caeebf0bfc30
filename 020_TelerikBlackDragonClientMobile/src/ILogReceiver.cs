using System;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Simulator log receiver
    /// </summary>
    public interface ILogReceiver : IDisposable
    {
        /// <summary>
        /// Occurs when a log message is received.
        /// </summary>
        event EventHandler<MobileLogEventArgs> LogReceived;

        /// <summary>
        /// Stops receiving; Dispose is separate and inherited from IDisposable.
        /// </summary>
        void Close();
    }
}
