/*
 * Lets a navigation-aware target answer a navigation request later, through a bool callback.
 */
using System;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }
}
