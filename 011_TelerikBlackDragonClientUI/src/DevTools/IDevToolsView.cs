/*
 * Contract for a dev tools window that can be shown, focused and closed. It has a settable view
 * model and a Closed event.
 */
namespace Telerik.BlackDragon.Client.UI.DevTools
{
    using System;

    public interface IDevToolsView
    {
        event EventHandler Closed;

        object ViewModel { get; set; }

        bool Focus();

        void Show();

        void Close();
    }
}
