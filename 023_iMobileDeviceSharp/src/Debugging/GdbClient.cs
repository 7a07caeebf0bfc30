/*
 * Owns a GdbConnection built around the given stream connection and disposes it, and with it the
 * stream connection, when the client is disposed.
 */
using iMobileDeviceSharp.Transport;
using System;

namespace iMobileDeviceSharp.Debugging
{
    public class GdbClient : IDisposable
    {
        private readonly GdbConnection connection;

        public GdbClient(IStreamConnection connection)
        {
            this.connection = new GdbConnection(connection);
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }
    }
}
