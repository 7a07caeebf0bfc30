/*
 * Talks to the device's notification proxy service over an XML plist connection.
 * PostNotificationAsync opens its own connection, sends one PostNotification command, waits for
 * one reply and closes. ObserveNotifications returns a subject at once while a background task
 * connects, filters incoming RelayNotification messages by the requested names, and then sends one
 * ObserveNotification command per name. That connection stays open until the subject's subscriber
 * count drops back to zero, when the Orphaned handler disposes it, and a failure during setup
 * reaches subscribers as OnError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CE.iPhone.PList;
using CE.iPhone.PList.Extensions;
using iMobileDeviceSharp.Transport;
using System.Threading;
using System.Reactive.Disposables;

namespace iMobileDeviceSharp.NotificationProxy
{
    public sealed class NotificationProxyClient
    {
        readonly IServiceConnectionFactory connectionFactory;

        public NotificationProxyClient(IServiceConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public async Task PostNotificationAsync(string notificationName)
        {
            var request = new PListDict()
            {
                { "Command", "PostNotification" },
                { "Name", notificationName },
            };
            var connection = await connectionFactory.ConnectAsync("com.apple.mobile.notification_proxy", true).ConfigureAwait(false);
            using (var npConnection = new PListConnection(connection, PListFormat.Xml))
            {
                await npConnection.SendAsync(request).ConfigureAwait(false);
                // Reading the reply makes the call complete only after the service has answered;
                // its content is not examined.
                var response = await npConnection.ReceiveAsync().ConfigureAwait(false);
            }
        }

        public IObservable<string> ObserveNotifications(params string[] notifications)
        {
            var subject = new CountingSubject<string>();
            // The task is not awaited, so the subject is returned before any connection exists;
            // only a faulted task runs the continuation, which turns the base exception into
            // OnError on the subject.
            ObserveNotificationsCoreAsync(subject, notifications)
                .ContinueWith(t => subject.OnError(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
            return subject;
        }

        private async Task ObserveNotificationsCoreAsync(CountingSubject<string> subject, IEnumerable<string> notifications)
        {
            var connection = await connectionFactory.ConnectAsync("com.apple.mobile.notification_proxy", true).ConfigureAwait(false);
            var plistConnection = new PListConnection(connection, PListFormat.Xml);
            var observable = plistConnection
                .Observe()
                .Where(plist => plist.ContainsKey("Command", "RelayNotification"))
                .Select(plist => new { plist, name = plist.GetValue<string>("Name") })
                .Where(e => notifications.Contains(e.name));

            EventHandler handler = null;
            // The handler detaches itself after disposing, so a later return to zero subscribers
            // does not dispose the connection a second time.
            handler = (o, e) =>
            {
                plistConnection.Dispose();
                subject.Orphaned -= handler;
            };

            subject.Orphaned += handler;
            // Subscribing before the commands are sent means notifications that arrive right after
            // a command are not missed.
            observable.Select(e => e.name).Subscribe(subject);
            await SendObserveNotificationsCommandAsync(plistConnection, notifications).ConfigureAwait(false);
        }

        /// <summary>
        /// One dictionary is reused, with Name overwritten before each send, so every message
        /// carries a single name; an empty list sends nothing.
        /// </summary>
        private static async Task SendObserveNotificationsCommandAsync(PListConnection npConnection, IEnumerable<string> notifications)
        {
            var request = new PListDict()
            {
                { "Command", "ObserveNotification"},
                { "Name", "" }
            };
            foreach (var notification in notifications)
            {
                request.SetValue("Name", notification);
                await npConnection.SendAsync(request).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Wraps a Subject and counts live subscriptions with Interlocked, so subscribes and
        /// disposals on different threads keep the count exact. A disposal that brings the count to
        /// zero raises Orphaned.
        /// </summary>
        private class CountingSubject<T> : ISubject<T>
        {
            int subscriberCount;
            readonly Subject<T> subject;
            internal event EventHandler Orphaned;

            internal CountingSubject()
            {
                subject = new Subject<T>();
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                var disposable = subject.Subscribe(observer);
                Interlocked.Increment(ref subscriberCount);
                // Disposable.Create runs its action at most once, so disposing the same
                // subscription twice does not decrement the count twice.
                return Disposable.Create(() =>
                {
                    disposable.Dispose();
                    DecrementSubscribers();
                });
            }

            private void DecrementSubscribers()
            {
                if (Interlocked.Decrement(ref subscriberCount) == 0)
                {
                    // Copying the delegate first avoids a race with a handler removing itself
                    // between the null check and the call.
                    var orphaned = Orphaned;
                    if (orphaned != null)
                    {
                        orphaned(this, EventArgs.Empty);
                    }
                }
            }

            public void OnNext(T value)
            {
                subject.OnNext(value);
            }

            public void OnError(Exception error)
            {
                subject.OnError(error);
            }

            public void OnCompleted()
            {
                subject.OnCompleted();
            }
        }
    }
}
