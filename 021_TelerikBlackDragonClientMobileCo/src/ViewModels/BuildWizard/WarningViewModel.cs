/*
 * Holds a warning message and an optional link for the build wizard; when no link is passed, Link
 * is an empty string.
 */
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    public class WarningViewModel : ViewModelBase
    {
        public string Message { get; set; }

        public string Link { get; set; }

        public WarningViewModel(string message) : this(message, string.Empty)
        {
        }

        public WarningViewModel(string message, string link)
        {
            this.Message = message;
            this.Link = link;
        }
    }
}
