/*
 * Records every pushed notification and delivers it to all handlers, including handlers that
 * arrive later. Push places notifications in a work queue that calls HandleNotification, which
 * appends to the history and hands the notification to each cached handler. Handlers from the
 * initial import, or added later by recomposition, join the cache and first receive the full
 * history. Both paths take the same lock, so a handler joining during delivery gets each
 * notification exactly once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Shell.Services {
    /// <summary>
    /// Provides a default implementation of the <see cref="INotificationService"/> interface.
    /// </summary>
    [Export(typeof(INotificationService))]
    internal class NotificationService : INotificationService, IPartImportsSatisfiedNotification {
        /// <summary>
        /// This lock makes "append to history and deliver" and "register handler and replay
        /// history" mutually exclusive.
        /// </summary>
        private readonly object newHandlersLocker = new Object();
        /// <summary>
        /// Every handled notification, in handling order, kept so that new handlers can be given
        /// the history.
        /// </summary>
        private readonly List<Notification> allNotifications;
        private readonly WorkQueue<Notification> pendingNotifications;
        /// <summary>
        /// Handlers that receive live notifications. A handler is added only together with its
        /// replay.
        /// </summary>
        private readonly ICollection<INotificationHandler> cachedHandlers;

        /// <summary>
        /// Gets or sets the collection of notification handlers.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public RecomposableCollection<INotificationHandler> NotificationHandlers { get; set; }

        public NotificationService() {
            this.allNotifications = new List<Notification>();
            this.pendingNotifications = new WorkQueue<Notification>(this.HandleNotification);
            this.cachedHandlers = new List<INotificationHandler>();
            this.NotificationHandlers = new RecomposableCollection<INotificationHandler>();
        }

        public void OnImportsSatisfied() {
            this.NotificationHandlers.OnImportsSatisfied();
            // The subscription catches handlers added by recomposition after the initial set.
            this.NotificationHandlers.CollectionChanged += this.OnNotificationHandlersCollectionChanged;
            
            this.AddNotificationHandlers(this.NotificationHandlers);
        }

        /// <summary>
        /// Pushes the specified and notifications it to the client's subscribers.
        /// </summary>
        /// <param name="notification">The notification.</param>
        public void Push(Notification notification) {
            this.pendingNotifications.Enqueue(notification);
        }

        private void OnNotificationHandlersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs) {
            // Only Add actions are processed, so removed handlers stay in the cache and keep
            // receiving notifications.
            if (eventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) {
                var addedHandlers = eventArgs.NewItems.Cast<INotificationHandler>();
                this.AddNotificationHandlers(addedHandlers);
            }
        }

        private void AddNotificationHandlers(IEnumerable<INotificationHandler> handlers) {
            lock (this.newHandlersLocker) {
                this.cachedHandlers.AddRange(handlers);

                // For example, if three notifications were handled before a handler arrives, it
                // receives those three in order here, then later ones through HandleNotification.
                var notifications = this.allNotifications.ToArray();
                handlers.ForEach(handler => handler.Handle(notifications));
            }
        }

        private Task HandleNotification(Notification notification) {
            lock (this.newHandlersLocker) {
                this.allNotifications.Add(notification);
                this.cachedHandlers.ForEach(handler => handler.Handle(notification));
                
                // Handling is synchronous, so an already completed task is returned.
                return TaskCompletionSource.CompletedTask;
            }
        }
    }
}
