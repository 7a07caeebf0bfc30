/*
 * Keeps an open popup lined up with its placement target. Each time the popup opens, the target's
 * LayoutUpdated events are merged into one Rx stream with its window's LocationChanged events,
 * when the target has a window. Every event nudges HorizontalOffset so that the popup places
 * itself again. The subscription lasts from Opened until the next Closed, so each opening gets its
 * own.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behavior repositions a popup when its placement target either moves or changes size.
    /// It is required to workaround a Popup limitation, where its Popup.HorizontalOffset and Popup.VerticalOffset
    /// cannot be bound directly to layout properties of its PlacementTarget.
    /// Source: http://stackoverflow.com/questions/695598/binding-to-popup-horizontaloffset-and-popup-verticaloffset
    /// </summary>
    public class AutoRepositionPopupBehavior : Behavior<Popup>
    {
        private const double DoubleEpsilon = 2.220446049250313E-16; // http://support.microsoft.com/kb/42980

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Opened += OnAssociatedObjectOpened;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.Opened -= OnAssociatedObjectOpened;
        }

        private void OnAssociatedObjectOpened(object sender, EventArgs e)
        {
            var popup = (Popup)sender;
            var placementTarget = popup.PlacementTarget;
            // Without a placement target there is nothing to follow, and no subscription is made.
            if (placementTarget != null)
            {
                var layoutUpdated = Observable.FromEventPattern(
                    ev => placementTarget.LayoutUpdated += ev,
                    ev => placementTarget.LayoutUpdated -= ev);

                var ownerWindow = Window.GetWindow(placementTarget);
                // A target that is not inside any window yields Observable.Empty, so the merged
                // stream follows only layout changes.
                var ownerLocationChanged = ownerWindow == null
                    ? Observable.Empty<System.Reactive.EventPattern<object>>()
                    : Observable.FromEventPattern(
                        ev => ownerWindow.LocationChanged += ev,
                        ev => ownerWindow.LocationChanged -= ev);

                var merged = Observable.Merge(layoutUpdated, ownerLocationChanged);

                // Subscribing attaches both event handlers, and disposing the subscription
                // detaches them again.
                var subscription = merged.Subscribe(_ =>
                {
                    // The offset goes up by DoubleEpsilon and back down: the writes make the popup
                    // reposition while the net offset stays essentially unchanged.
                    popup.HorizontalOffset += DoubleEpsilon;
                    popup.HorizontalOffset -= DoubleEpsilon;
                });
                EventHandler onPopupClosed = (o, _) => subscription.Dispose();
                EventHelper.HandleOnce(onPopupClosed, h => popup.Closed += h, h => popup.Closed -= h);
            }
        }
    }
}
