/*
 * Shows any content in a help popup, and hides it.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    public interface IHelpPopupService
    {
        void Show(object content);

        void Hide();
    }
}
