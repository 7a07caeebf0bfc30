using System;
using Telerik.BlackDragon.Client.Core;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Represents a notification that is sent to the <see cref="INotificationService"/>.
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Notification"/> class.
        /// </summary>
        /// <param name="title">The title of the notification.</param>
        /// <param name="content">The content of the notification.</param>
        /// <param name="image">The image of the notification.</param>
        public Notification(string title, string content, NotificationImage image)
        {
            this.Title = title;
            this.Content = content;
            this.Image = image;
            // Local time is used, so the ToString output follows the machine's time zone and
            // culture.
            this.CreatedAt = DateTime.Now;
        }

        /// <summary>
        /// Gets the title of the notification.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the content of the notification.
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// Gets the image of the notification.
        /// </summary>
        public NotificationImage Image { get; private set; }

        /// <summary>
        /// Gets the creation date and time.
        /// </summary>
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the notification exposes a navigation target.
        /// </summary>
        public virtual bool CanNavigate
        {
            get
            {
                // The base notification has no target; subclasses overriding this should also
                // override Navigate.
                return false;
            }
        }

        /// <summary>
        /// Navigates to the notification target if such exist.
        /// </summary>
        public virtual void Navigate()
        {
        }

        /// <summary>
        /// Provides a textual representation of the the notification.
        /// </summary>
        /// <returns>The text.</returns>
        public override string ToString()
        {
            // Example: "Build: 'Done' on " followed by CreatedAt formatted in the current culture.
            return string.Format("{0}: '{1}' on {2}", this.Title, this.Content, this.CreatedAt);
        }
    }
}
