/*
 * Request/response and observable helpers over IPacketConnection<T>. SendAndReceiveAsync sends a
 * packet and returns the next one received. Observe wraps the connection in a PacketObservable
 * with a completion predicate.
 */
using System;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Transport
{
    public static class PacketConnectionExtensions
    {
        public static async Task<T> SendAndReceiveAsync<T>(this IPacketConnection<T> connection, T packet)
        {
            await connection.SendAsync(packet).ConfigureAwait(false);
            // Receiving starts only after the send completes, and the reply is simply the next
            // packet; nothing matches it to the request.
            return await connection.ReceiveAsync().ConfigureAwait(false);
        }

        public static IObservable<T> Observe<T>(this IPacketConnection<T> connection)
        {
            // This predicate always returns false, so no packet ever completes the sequence
            // through it.
            return new PacketObservable<T>(connection, _ => false);
        }

        public static IObservable<T> Observe<T>(this IPacketConnection<T> connection, Func<T, bool> completionPredicate)
        {
            return new PacketObservable<T>(connection, completionPredicate);
        }
    }
}
