/*
 * Weak event manager for the NavigationRequested event of navigation sources, which delivers
 * navigation data through the shared OnEventReceived handler.
 */
namespace Telerik.BlackDragon.Client.UI.WeakEvents
{
    using Telerik.BlackDragon.Client.UI.Wizard;

    public class NavigationRequestedWeakEventManager : WeakEventManager<NavigationRequestedWeakEventManager, INavigationEventSource, NavigationEventArgs>
    {
        protected override void StartListening(INavigationEventSource source)
        {
            source.NavigationRequested += OnEventReceived;
        }

        protected override void StopListening(INavigationEventSource source)
        {
            // Removes the same handler that StartListening added, so the two methods must stay in
            // step.
            source.NavigationRequested -= OnEventReceived;
        }
    }
}
