/*
 * Service contract for context menus keyed by a string identifier: register one, show it
 * asynchronously with its items, placement and data context, close it, and ask which menu is open
 * or opening.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI.Services
{
    public interface IContextMenuService
    {
        string OpenContextMenuIdentifier { get; }

        bool IsContextMenuOpening { get; }

        void RegisterContextMenu(string identifier);

        Task ShowContextMenuAsync(string identifier, Point? location, UIElement placementTarget, Rect placementRectangle, IEnumerable<IInteractionItem> items, object dataContext);

        void CloseContextMenu();
    }
}
