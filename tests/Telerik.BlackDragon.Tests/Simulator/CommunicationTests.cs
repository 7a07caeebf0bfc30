/*
 * Tests the message channel between two CommunicationService instances, one listening and one
 * sending under the same ChannelPrefix. Receive subscribes a blocking collection to a service's
 * Messages stream, so the test thread can wait, with a timeout, for each message the listener
 * raises. Each test picks a fresh GUID prefix or channel, so no two runs receive each other's
 * messages. Checks that expect nothing wait only 300 ms rather than the full timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Xunit;

namespace Telerik.BlackDragon.Tests.Simulator
{
    /// <summary>
    /// The channel between Visual Studio and a simulator: two communication services on one prefix.
    /// </summary>
    public class CommunicationTests
    {
        /// <summary>
        /// An upper bound on waiting for a message that should arrive; a passing run returns as
        /// soon as it does.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private static BlockingCollection<CommunicationMessage> Receive(ICommunicationService service)
        {
            var received = new BlockingCollection<CommunicationMessage>();
            // Messages are added from the listener's thread, and the test thread takes them from
            // the collection as they come.
            service.Messages.Subscribe(received.Add);
            return received;
        }

        [Fact]
        public void MessagesReachTheSimulatorOnItsPrefixedChannelOnly()
        {
            // With no synchronization context the listener raises messages in order on its own thread, as the
            // simulator's dispatcher does.
            SynchronizationContext.SetSynchronizationContext(null);
            var prefix = Guid.NewGuid().ToString("N");
            var simulator = new CommunicationService { ChannelPrefix = prefix };
            // The same channel name under a different prefix, which must not see these messages.
            var otherSimulator = new CommunicationService { ChannelPrefix = prefix + "x" };
            var visualStudio = new CommunicationService { ChannelPrefix = prefix };
            var received = Receive(simulator);
            var receivedByOther = Receive(otherSimulator);
            simulator.StartListening(CommunicationConstants.LifetimeChannel);
            otherSimulator.StartListening(CommunicationConstants.LifetimeChannel);

            visualStudio.SendMessage(CommunicationConstants.LifetimeChannel, CommunicationConstants.LifetimeRefresh);
            // The asserts below expect the refresh to arrive before the unload.
            visualStudio.SendMessage(CommunicationConstants.LifetimeChannel, CommunicationConstants.LifetimeUnload);

            CommunicationMessage message;
            Assert.True(received.TryTake(out message, Timeout));
            Assert.Equal(CommunicationConstants.LifetimeChannel, message.Channel);
            Assert.Equal(CommunicationConstants.LifetimeRefresh, message.Message);
            Assert.True(received.TryTake(out message, Timeout));
            Assert.Equal(CommunicationConstants.LifetimeUnload, message.Message);
            // The short wait is enough because the matching messages have already arrived.
            Assert.False(receivedByOther.TryTake(out message, TimeSpan.FromMilliseconds(300)));
        }

        [Fact]
        public void ChannelsFollowAPrefixChangeAndStopWhenNoLongerListened()
        {
            // With no synchronization context the listener raises messages in order on its own thread, as the
            // simulator's dispatcher does.
            SynchronizationContext.SetSynchronizationContext(null);
            var prefix = Guid.NewGuid().ToString("N");
            var simulator = new CommunicationService { ChannelPrefix = "old" + prefix };
            var visualStudio = new CommunicationService { ChannelPrefix = prefix };
            var received = Receive(simulator);
            simulator.StartListening(CommunicationConstants.SimulatorConfigChannel);
            // Changing the prefix after StartListening moves the open channel to the new prefix,
            // so messages sent under it still arrive.
            simulator.ChannelPrefix = prefix;

            visualStudio.SendMessage(CommunicationConstants.SimulatorConfigChannel, "{}");
            CommunicationMessage message;
            Assert.True(received.TryTake(out message, Timeout));
            Assert.Equal("{}", message.Message);

            // After StopListening, a message on the same channel and prefix is not delivered.
            simulator.StopListening(CommunicationConstants.SimulatorConfigChannel);
            visualStudio.SendMessage(CommunicationConstants.SimulatorConfigChannel, "{ }");
            Assert.False(received.TryTake(out message, TimeSpan.FromMilliseconds(300)));
        }

        [Fact]
        public void MessagesReachAServiceWhosePrefixWasNeverSet()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            var channel = Guid.NewGuid().ToString("N");
            // Neither service sets a prefix, yet the message still arrives, so both use the same
            // one; the fresh channel name keeps this test apart from the others.
            var simulator = new CommunicationService();
            var visualStudio = new CommunicationService();
            var received = new BlockingCollection<CommunicationMessage>();
            // The error handler completes the collection, so a failing stream ends the wait at
            // once instead of running to the timeout.
            simulator.Messages.Subscribe(received.Add, error => received.CompleteAdding());
            simulator.StartListening(channel);

            visualStudio.SendMessage(channel, CommunicationConstants.LifetimeRefresh);

            CommunicationMessage message;
            Assert.True(received.TryTake(out message, Timeout));
            Assert.Equal(channel, message.Channel);
        }
    }
}
