/*
 * Turns a packet connection into a shared observable stream. The first subscription starts a
 * receive loop that pushes each packet through one subject to every subscriber. The loop stops
 * when a packet satisfies the completion predicate or a receive throws. Later subscribers join the
 * same subject and see only packets that arrive after they subscribe.
 */
using System;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Subjects;

namespace iMobileDeviceSharp.Transport
{
    internal class PacketObservable<T> : ObservableBase<T>
    {
        readonly Subject<T> subject;
        readonly Func<T, bool> completionPredicate;
        readonly IPacketConnection<T> connection;
        /// <summary>
        /// Set once and never reset, so the receive loop runs at most once per instance.
        /// </summary>
        bool isReceiving;

        internal PacketObservable(IPacketConnection<T> connection, Func<T, bool> completionPredicate)
            : base()
        {
            subject = new Subject<T>();
            this.connection = connection;
            this.completionPredicate = completionPredicate;
        }

        /// <summary>
        /// Receives packets until one matches the completion predicate; a failed receive ends the stream with the error.
        /// </summary>
        private async Task DoReceiveAsync()
        {
            try
            {
                while (true)
                {
                    var data = await connection.ReceiveAsync().ConfigureAwait(false);
                    // The matching packet is emitted before completion, so observers also receive
                    // that final packet.
                    subject.OnNext(data);
                    if (completionPredicate(data))
                    {
                        subject.OnCompleted();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                subject.OnError(e);
            }
        }

        protected override IDisposable SubscribeCore(global::System.IObserver<T> observer)
        {
            // Receiving starts with the first subscriber, so no packet arrives before anyone
            // observes it.
            var subscription = subject.Subscribe(observer);
            if (!isReceiving)
            {
                isReceiving = true;
                // The returned task is not awaited, so SubscribeCore returns while receiving
                // continues in the background; failures reach observers through OnError.
                DoReceiveAsync();
            }

            return subscription;
        }
    }
}
