/*
 * Immutable pair of a warning title and a warning message. The title is what ApplicationViewModel
 * uses to remove duplicate warnings.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public class ValidationWarning
    {
        public string Title { get; private set; }

        public string Text { get; private set; }

        public ValidationWarning(string title, string text)
        {
            this.Title = title;
            this.Text = text;
        }
    }
}
