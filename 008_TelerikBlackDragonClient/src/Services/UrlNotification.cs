using System.Diagnostics;
using Telerik.BlackDragon.Client.Core;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Notification, that when clicked, navigates to the specified Url
    /// </summary>
    public class UrlNotification : Notification
    {
        /// <summary>
        /// The url where the browser will navigate.
        /// </summary>
        public string NavigateUrl { get; private set; }

        /// <summary>
        /// Returns true if the <see cref="NavigateUrl"/> is not null or empty.
        /// </summary>
        public override bool CanNavigate
        {
            get { return !string.IsNullOrEmpty(this.NavigateUrl); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlNotification"/> class.
        /// </summary>
        /// <param name="title">The title of the notification. Cannot be null.</param>
        /// <param name="content">The message of the notification. Cannot be null.</param>
        /// <param name="image">The NotificationImage that will appear when the notification is viewed. Cannot be null.</param>
        /// <param name="navigateUrl">
        /// Where the browser will navigate when the notification is clicked. Cannot be null, 
        /// if client does not wants to navigate, consider using the plain <see cref="Notification"/> class.
        /// </param>
        public UrlNotification(string title, string content, NotificationImage image, string navigateUrl)
            : base(title, content, image)
        {
            // A null or empty URL is stored as given. CanNavigate then stays false, so Navigate
            // does nothing and ToString falls back to the base format.
            this.NavigateUrl = navigateUrl;
        }

        /// <summary>
        /// Does nothing when there is no URL, so callers may invoke it on any instance.
        /// </summary>
        public override void Navigate()
        {
            if (this.CanNavigate)
            {
                // Process.Start hands the string to the shell, which opens it with its registered
                // handler, usually the default browser. Any exception it throws reaches the
                // caller.
                Process.Start(this.NavigateUrl);
            }
        }

        /// <summary>
        /// Returns a string representation of the notification.
        /// </summary>
        public override string ToString()
        {
            if (this.CanNavigate)
            {
                // Adds the target URL to the text, giving "Title: 'Content' on CreatedAt; see
                // NavigateUrl".
                return string.Format("{0}: '{1}' on {2}; see {3}", this.Title, this.Content, this.CreatedAt, this.NavigateUrl);
            }

            return base.ToString();
        }
    }
}
