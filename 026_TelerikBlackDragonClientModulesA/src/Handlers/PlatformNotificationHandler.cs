/*
 * Relays platform notification callbacks to listeners: each Handle method raises its matching
 * event, with the summary for changes and empty arguments for start and stop. The class is
 * exported under both interfaces, so whoever reports notifications and whoever subscribes meet in
 * one object when the container shares the instance.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.Data.TapService;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers
{
	[Export(typeof(IPlatformNotificationEventSource))]
	[Export(typeof(IPlatformNotificationHandler))]
	internal class PlatformNotificationHandler : IPlatformNotificationHandler, IPlatformNotificationEventSource
	{
		public event EventHandler<EventArgs<TapNotificationSummaryData>> NotificationsChanged;

		public event EventHandler NotificationsStarted;

		public event EventHandler NotificationsStopped;

		public void HandleNotificationsChanged(TapNotificationSummaryData notificationSummary)
		{
			// Reading the event into a local first means a subscriber leaving between the check
			// and the call cannot cause a null invocation; the other two methods do the same.
			var notificationsChanged = this.NotificationsChanged;
			if (notificationsChanged != null)
			{
				var args = new EventArgs<TapNotificationSummaryData>(notificationSummary);
				notificationsChanged(this, args);
			}
		}

		public void HandleNotificationsStarted()
		{
			var notificationsStarted = this.NotificationsStarted;
			if (notificationsStarted != null)
			{
				notificationsStarted(this, EventArgs.Empty);
			}
		}

		public void HandleNotificationsStopped()
		{
			var notificationsStopped = this.NotificationsStopped;
			if (notificationsStopped != null)
			{
				notificationsStopped(this, EventArgs.Empty);
			}
		}
	}
}
