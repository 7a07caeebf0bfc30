/*
 * Defines wizard navigation contracts: a forward/backward direction, a hook that receives
 * navigation data, and an event for requesting navigation.
 */
using System;

namespace Telerik.BlackDragon.Client.UI.Wizard
{
    public enum NavigationDirection
    {
        Forward,
        Backward
    }

    public interface INavigationViewModel
    {
        void OnNavigating(object data);
    }

    public interface INavigationEventSource
    {
        event EventHandler<NavigationEventArgs> NavigationRequested;
    }
}
