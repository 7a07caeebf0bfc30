/*
 * Checks that Observe on a packet connection passes every received packet to a subscriber,
 * including the one its predicate marks as last, and then completes without handing over the
 * packets after it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using iMobileDeviceSharp.Transport;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    public class PacketConnectionTests
    {
        /// <summary>
        /// A connection whose packets have already arrived: each receive hands the next one over at once, and after
        /// them a receive waits.
        /// </summary>
        private sealed class ArrivedPackets : IPacketConnection<string>
        {
            private readonly Queue<string> packets;

            public ArrivedPackets(params string[] packets)
            {
                this.packets = new Queue<string>(packets);
            }

            public event EventHandler Closed { add { } remove { } }

            public bool IsConnected => true;

            public Task SendAsync(string packet) => Task.FromResult(0);

            /// <summary>
            /// An empty queue gives a task that never completes, so a reader that asks past the
            /// queued packets waits instead of failing.
            /// </summary>
            public Task<string> ReceiveAsync() => this.packets.Count > 0 ? Task.FromResult(this.packets.Dequeue()) : new TaskCompletionSource<string>().Task;

            public void Dispose()
            {
            }
        }

        [Fact]
        public void AnObservedConnectionDeliversEveryPacketUpToTheLastOne()
        {
            var received = new List<string>();
            var completed = false;

            // The assertions follow Subscribe directly, so all three packets and the completion
            // must arrive before Subscribe returns, which the already-completed receives allow;
            // later is never passed on.
            new ArrivedPackets("a", "b", "end", "later").Observe(packet => packet == "end").Subscribe(received.Add, () => completed = true);

            Assert.Equal(new[] { "a", "b", "end" }, received);
            Assert.True(completed);
        }
    }
}
