/*
 * Keeps open tool tips attached to their target. After Initialize runs, a class-wide Opened
 * handler follows layout changes of the target and moves of its window, and nudges the tool tip so
 * it recomputes its position. The handler drops that subscription when the tool tip closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Reactive.Linq;

namespace Telerik.BlackDragon.Client.UI.Helpers
{
    public static class ToolTipRepositionHelper
    {
        public static void Initialize()
        {
            EventManager.RegisterClassHandler(typeof(ToolTip), ToolTip.OpenedEvent,
               new RoutedEventHandler(OnToolTipOpened)
            );

        }


        private static void OnToolTipOpened(object sender, RoutedEventArgs args)
        {
            ToolTip toolTip = (ToolTip)sender;
            // only apply to tooltips that stay open
            if (!toolTip.StaysOpen)
            {
                return;
            }

            UIElement placementTarget = toolTip.PlacementTarget;
            // Without a target or a hosting window there is nothing to follow, and returning
            // before Subscribe leaves no event handlers attached.
            if (placementTarget == null)
            {
                return;
            }

            var layoutObserver = Observable.FromEventPattern(
                ev => placementTarget.LayoutUpdated += ev,
                ev => placementTarget.LayoutUpdated -= ev
                );

            Window window = Window.GetWindow(placementTarget);
            if (window == null)
            {
                return;
            }
            var locationObserver = Observable.FromEventPattern(
                ev => window.LocationChanged += ev,
                ev => window.LocationChanged -= ev
                );

            var layoutAndLocationObserver = layoutObserver.Merge(locationObserver);


            var subscription = layoutAndLocationObserver.Subscribe(e =>
            {
                // Adding and removing one pixel leaves the offset unchanged but makes the popup
                // recompute its placement.
                toolTip.HorizontalOffset += 1;
                toolTip.HorizontalOffset -= 1;
            });

            // Declared null first so the lambda can unsubscribe itself; disposing the subscription
            // detaches both LayoutUpdated and LocationChanged.
            RoutedEventHandler handler = null;
            handler = (s, e) =>
            {
                subscription.Dispose();
                toolTip.Closed -= handler;
            };
            toolTip.Closed += handler;
        }
    }
}
