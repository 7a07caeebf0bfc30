/*
 * Navigates to a Uri, and the NavigationResult arrives later through a callback.
 */
using System;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface INavigateAsync
    {
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);
    }
}
