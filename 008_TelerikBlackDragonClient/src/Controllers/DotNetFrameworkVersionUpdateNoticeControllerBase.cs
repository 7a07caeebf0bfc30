/*
 * Base for controllers that check for .NET 4.5 once composition has supplied their services, and
 * push a warning notification with a download link when it is missing. Subclasses supply only the
 * title and message text.
 */
namespace Telerik.BlackDragon.Client.Controllers
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Services;

    public abstract class DotNetFrameworkVersionUpdateNoticeControllerBase : IController, IPartImportsSatisfiedNotification
    {
        protected abstract string NotificationTitle { get; }

        protected abstract string NotificationMessage { get; }

        [Import]
        public INotificationService NotificationService { get; set; }

        [Import]
        public ISystemEnvironmentService SystemEnvironmentService { get; set; }

        public void OnImportsSatisfied()
        {
            // This runs from OnImportsSatisfied, so both imported services are set by then.
            // Nothing is pushed when 4.5 is present.
            if (!this.SystemEnvironmentService.IsNet45Installed())
            {
                this.NotificationService.Push(this.NotificationTitle, this.NotificationMessage, NotificationImage.Exclamation, "https://www.microsoft.com/en-us/download/details.aspx?id=30653");
            }
        }
    }
}
