/*
 * Turns a notification image kind into the text of a matching application resource, so several
 * kinds can share one image.
 */
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI.Helpers
{
    public static class NotificationImageHelper
    {
        public static string GetImageLocation(NotificationImage image)
        {
            string imageSourceResource = null;
            // Aliases share a key: Asterisk shows the information image, Hand and Stop show the
            // error image, and Exclamation shows the warning image. Any value not listed leaves
            // the key null.
            switch (image)
            {
                case NotificationImage.Information:
                case NotificationImage.Asterisk:
                    imageSourceResource = "InformationImageSource";
                    break;
                case NotificationImage.Error:
                case NotificationImage.Hand:
                case NotificationImage.Stop:
                    imageSourceResource = "ErrorImageSource";
                    break;
                case NotificationImage.Warning:
                case NotificationImage.Exclamation:
                    imageSourceResource = "WarningImageSource";
                    break;
                case NotificationImage.Question:
                    imageSourceResource = "QuestionImageSource";
                    break;
            }

            // Unmapped kinds return an empty string without resolving the resource provider.
            // Mapped kinds resolve it on every call and return the resource's ToString.
            if (imageSourceResource != null)
            {
                var applicationResourcesProvider = ServiceLocator.Current.GetInstance<IApplicationResourcesProvider>();
                var resource = applicationResourcesProvider.Resources[imageSourceResource];
                return resource.ToString();
            }

            return string.Empty;
        }
    }
}
