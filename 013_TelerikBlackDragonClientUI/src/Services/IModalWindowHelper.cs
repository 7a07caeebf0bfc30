using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Services
{
    /// <summary>
    /// Provides ability to show dialogs in modal manner.
    /// </summary>
    public interface IModalWindowHelper
    {
        /// <summary>
        /// Shows the modal dialog (<paramref name="modalWindow"/>) and sets its owner to the current active window.
        /// </summary>
        bool? Show(Window modalWindow);
    }
}
