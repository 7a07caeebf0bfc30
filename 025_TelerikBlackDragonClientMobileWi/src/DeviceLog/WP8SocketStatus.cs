namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.DeviceLog
{
    /// <summary>
    /// Enumeration of the possible socket modes
    /// </summary>
	internal enum WP8SocketStatus
	{
        /// <summary>
        /// Received means data arrived. ConnectionClosed and Error both end the socket session.
        /// </summary>
        Received,
        ConnectionClosed,
        Error
	}
}
