/*
 * Keeps the notification state that the UI binds to. Events from the imported event source are
 * posted through the SynchronizationContext, and there they update the unread count, the first
 * unread item, and the badge and state flags. Each summary change clears the listed items. If both
 * the badge and the notification center are visible, it then reloads the unread notifications. Two
 * commands fill the list: the unread command works only on an empty list, and the read command
 * works only on a non-empty one, starting from the last item's date. Both commands re-evaluate
 * CanExecute whenever the busy state or the item collection changes.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers;
    using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common.Data.TapService;

    [Export]
    public class PlatformNotificationsViewModel : ItemSelectionViewModel<NotificationViewModel>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Held as DelegateCommand rather than ICommand so that RaiseCommandsCanExecuteChanged can
        /// call RaiseCanExecuteChanged on each of them.
        /// </summary>
        private readonly DelegateCommand loadUnreadNotificationsCommand;
        private readonly DelegateCommand loadReadNotificationsCommand;

        private NotificationViewModel firstUnreadNotification;
        private int unreadNotificationsCount;
        private bool isNotificationStateVisible;
        private bool isNotificationBadgeVisible;
        private bool isNotificationCenterVisible;

        /// <summary>
        /// Set only from a summary update; it is null whenever the latest summary reports no first
        /// unread notification.
        /// </summary>
        public NotificationViewModel FirstUnreadNotification
        {
            get
            {
                return this.firstUnreadNotification;
            }

            private set
            {
                if (this.firstUnreadNotification != value)
                {
                    this.firstUnreadNotification = value;
                    this.RaisePropertyChanged("FirstUnreadNotification");
                }
            }
        }

        public int UnreadNotificationsCount
        {
            get
            {
                return this.unreadNotificationsCount;
            }

            private set
            {
                if (this.unreadNotificationsCount != value)
                {
                    this.unreadNotificationsCount = value;
                    this.RaisePropertyChanged("UnreadNotificationsCount");
                }
            }
        }

        /// <summary>
        /// Follows the start and stop events: true after NotificationsStarted, false after
        /// NotificationsStopped.
        /// </summary>
        public bool IsNotificationStateVisible
        {
            get
            {
                return this.isNotificationStateVisible;
            }

            private set
            {
                if (this.isNotificationStateVisible != value)
                {
                    this.isNotificationStateVisible = value;
                    this.RaisePropertyChanged("IsNotificationStateVisible");
                }
            }
        }

        /// <summary>
        /// Driven by whether the summary has a FirstUnreadNotification, not by
        /// UnreadNotificationsCount, so a positive count with a null first item still hides the
        /// badge.
        /// </summary>
        public bool IsNotificationBadgeVisible
        {
            get
            {
                return this.isNotificationBadgeVisible;
            }

            private set
            {
                if (this.isNotificationBadgeVisible != value)
                {
                    this.isNotificationBadgeVisible = value;
                    this.RaisePropertyChanged("IsNotificationBadgeVisible");
                }
            }
        }

        /// <summary>
        /// The only publicly settable flag, so the view controls it. It is read only when a summary
        /// arrives, and changing it does not load anything by itself.
        /// </summary>
        public bool IsNotificationCenterVisible
        {
            get
            {
                return this.isNotificationCenterVisible;
            }

            set
            {
                if (this.isNotificationCenterVisible != value)
                {
                    this.isNotificationCenterVisible = value;
                    this.RaisePropertyChanged("IsNotificationCenterVisible");
                }
            }
        }

        public ICommand LoadUnreadNotificationsCommand
        {
            get
            {
                return this.loadUnreadNotificationsCommand;
            }
        }

        public ICommand LoadReadNotificationsCommand
        {
            get
            {
                return this.loadReadNotificationsCommand;
            }
        }

        [Import]
        public IPlatformNotificationService PlatformNotificationService { get; set; }

        [Import]
        public IPlatformNotificationEventSource PlatformNotificationEventSource { get; set; }

        /// <summary>
        /// Every change coming from the event source is posted to this context instead of being
        /// applied on the thread that raised the event.
        /// </summary>
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// The commands are built before the imports exist. Their predicates read IsBusy and
        /// ProtectedItems only when evaluated, so nothing here depends on the imports.
        /// </summary>
        public PlatformNotificationsViewModel()
        {
            this.loadUnreadNotificationsCommand = new DelegateCommand(this.ExecuteLoadUnreadNotifications, this.CanExecuteLoadUnreadNotifications);
            this.loadReadNotificationsCommand = new DelegateCommand(this.ExecuteLoadReadNotifications, this.CanExecuteLoadReadNotifications);
        }

        /// <summary>
        /// Subscription happens here and not in the constructor because the event source is a
        /// property import and is not yet set during construction.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.PlatformNotificationEventSource.NotificationsChanged += this.OnNotificationsChanged;
            this.PlatformNotificationEventSource.NotificationsStarted += this.OnNotificationsStarted;
            this.PlatformNotificationEventSource.NotificationsStopped += this.OnNotificationsStopped;
        }

        private void OnNotificationsChanged(object sender, EventArgs<TapNotificationSummaryData> eventArgs)
        {
            // The lambda captures the event args, and Value is read later, when the posted
            // callback runs on the context.
            this.SynchronizationContext.Post(() => this.UpdateUnreadNotificationSummary(eventArgs.Value));
        }

        private void OnNotificationsStarted(object sender, EventArgs eventArgs)
        {
            this.SynchronizationContext.Post(
                () =>
                this.IsNotificationStateVisible = true);
        }

        private void OnNotificationsStopped(object sender, EventArgs eventArgs)
        {
            this.SynchronizationContext.Post(
                () =>
                this.IsNotificationStateVisible = false);
        }

        /// <summary>
        /// Changing IsBusy can flip both command predicates, so both are re-queried.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();

            this.RaiseCommandsCanExecuteChanged();
        }

        /// <summary>
        /// Whether the list is empty decides which of the two commands is enabled, so every
        /// collection change re-queries them.
        /// </summary>
        protected override void OnItemsCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
        {
            base.OnItemsCollectionChanged(eventArgs);

            this.RaiseCommandsCanExecuteChanged();
        }

        private void RaiseCommandsCanExecuteChanged()
        {
            this.loadUnreadNotificationsCommand.RaiseCanExecuteChanged();
            this.loadReadNotificationsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Unread notifications load only into an empty list. Once items are present, only the read
        /// command is enabled.
        /// </summary>
        private bool CanExecuteLoadUnreadNotifications()
        {
            return !this.IsBusy && !this.ProtectedItems.Any();
        }

        private void ExecuteLoadUnreadNotifications()
        {
            this.ExecuteBusyActionAsync(this.LoadUnreadNotificationsAsync);
        }

        private bool CanExecuteLoadReadNotifications()
        {
            return !this.IsBusy && this.ProtectedItems.Any();
        }

        /// <summary>
        /// Uses the last listed item's Date as fromDate. The null check also covers a direct call
        /// when the list is empty, which CanExecute would otherwise prevent.
        /// </summary>
        private void ExecuteLoadReadNotifications()
        {
            var lastNotification = this.ProtectedItems.LastOrDefault();
            if (lastNotification != null)
            {
                // The date is copied into a local before the lambda captures it, so the request
                // uses the value as it stood when the command ran.
                DateTime fromDate = lastNotification.Date;
                this.ExecuteBusyActionAsync(() => this.LoadReadNotificationsAsync(fromDate));
            }
        }

        /// <summary>
        /// Example: a summary with count 3 and a first unread item sets the count to 3, shows the
        /// badge, clears the list, and reloads if the center is open. With count 0 and no first
        /// item, the badge is hidden and the list is cleared with no reload.
        /// </summary>
        private void UpdateUnreadNotificationSummary(TapNotificationSummaryData notificationSummary)
        {
            this.UnreadNotificationsCount = notificationSummary.UnreadNotificationsCount;

            if (notificationSummary.FirstUnreadNotification != null)
            {
                this.FirstUnreadNotification = CreateNotificationViewModel(notificationSummary.FirstUnreadNotification);
                this.IsNotificationBadgeVisible = true;
            }
            else
            {
                this.FirstUnreadNotification = null;
                this.IsNotificationBadgeVisible = false;
            }

            // Clearing drops entries that may now be stale and makes the list empty, which is the
            // condition that enables the unread command again.
            this.ProtectedItems.Clear();

            // When the center is closed, no request is made now. The list stays empty until the
            // unread command runs.
            if (this.IsNotificationBadgeVisible && this.IsNotificationCenterVisible)
            {
                this.ExecuteBusyActionAsync(this.LoadUnreadNotificationsAsync);
            }
        }

        /// <summary>
        /// Service failures are logged and swallowed, so on error the list keeps whatever it held
        /// before the call.
        /// </summary>
        private async Task LoadUnreadNotificationsAsync()
        {
            try
            {
                var notificationInfos = await this.PlatformNotificationService.GetUnreadNotificationsAsync();
                this.LoadNotificationsCore(notificationInfos);
            }
            catch (Exception exception)
            {
                this.Logger.LogException(exception);
            }
        }

        private async Task LoadReadNotificationsAsync(DateTime fromDate)
        {
            try
            {
                var notificationInfos = await this.PlatformNotificationService.GetReadNotificationsAsync(fromDate);
                this.LoadNotificationsCore(notificationInfos);
            }
            catch (Exception exception)
            {
                this.Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Select is lazy: the view models are created only when LoadItems enumerates the sequence.
        /// </summary>
        private void LoadNotificationsCore(System.Collections.Generic.IEnumerable<TapNotificationData> notificationInfos)
        {
            var notifications = notificationInfos.Select(notificationInfo => CreateNotificationViewModel(notificationInfo));
            this.LoadItems(notifications);
        }

        /// <summary>
        /// Copies only Message, Date and Url. This is used both for list items and for the first
        /// unread notification.
        /// </summary>
        private static NotificationViewModel CreateNotificationViewModel(TapNotificationData notificationInfo)
        {
            return new NotificationViewModel
                {
                    Message = notificationInfo.Message,
                    Date = notificationInfo.Date,
                    Url = notificationInfo.Url
                };
        }
    }
}
