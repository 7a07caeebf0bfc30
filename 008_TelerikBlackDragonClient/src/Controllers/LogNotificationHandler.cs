using System.Collections.Generic;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Services;

using Category = Telerik.BlackDragon.Client.Logging.Category;
using Priority = Telerik.BlackDragon.Client.Logging.Priority;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Controllers
{
    /// <summary>
    /// Handles notification to log using specified logger.
    /// </summary>
    [Export(typeof(INotificationHandler))]
    public class LogNotificationHandler : INotificationHandler
    {
        /// <summary>
        /// Every NotificationImage value passed to Handle must be listed here and in priorities, or
        /// the indexer throws KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<NotificationImage, Category> categories =
            new Dictionary<NotificationImage, Category>()
            {
                { NotificationImage.None, Category.Info },
                { NotificationImage.Asterisk, Category.Info },
                { NotificationImage.Information, Category.Info },
                { NotificationImage.Exclamation, Category.Warn },
                { NotificationImage.Warning, Category.Warn },
                { NotificationImage.Question, Category.Warn },
                { NotificationImage.Error, Category.Exception },
                { NotificationImage.Hand, Category.Exception },
                { NotificationImage.Stop, Category.Exception },
            };

        /// <summary>
        /// Kept in step with categories: Info maps to Low, Warn to Medium, and Exception to High.
        /// </summary>
        private static readonly IDictionary<NotificationImage, Priority> priorities =
            new Dictionary<NotificationImage, Priority>()
            {
                { NotificationImage.None, Priority.Low },
                { NotificationImage.Asterisk, Priority.Low },
                { NotificationImage.Information, Priority.Low },
                { NotificationImage.Exclamation, Priority.Medium },
                { NotificationImage.Warning, Priority.Medium },
                { NotificationImage.Question, Priority.Medium },
                { NotificationImage.Error, Priority.High },
                { NotificationImage.Hand, Priority.High },
                { NotificationImage.Stop, Priority.High },
            };

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Handles the notification by sending it to the logger.
        /// </summary>
        /// <param name="notification"></param>
        /// <remarks>
        /// This method could be sending instructions to the UI controller, but a more elegant
        /// way would be to use events and subscribe controllers when they need it. This will keep up
        /// the standard of not making controller specific code.
        /// </remarks>
        public void Handle(Notification notification)
        {
            // When a notification is logged it is considered as being handled.
            string message = notification.ToString();
            // A Logger is required here. Handle does not check it for null before use.
            Category category = categories[notification.Image];
            Priority priority = priorities[notification.Image];
            this.Logger.Log(message, category, priority);
        }
    }
}
