/*
 * Each time the associated element's visibility changes, shows the element's ToolTip on it and
 * then closes it after the ToolTipService show duration. The open is queued on the dispatcher at
 * Loaded priority, and IsOpen is set from IsVisible && IsLoaded, so the same path also closes the
 * tooltip when the element is hidden. Every visibility change starts a new close timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Opens a tooltip when the associated <see cref="FrameworkElement"/> visibility changes.
    /// </summary>
    public class OpenToolTipWhenVisibleBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += this.OnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.IsVisibleChanged -= this.OnIsVisibleChanged;
            base.OnDetaching();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Only a ToolTip object works here; a tooltip given as plain text or other content is
            // ignored.
            var toolTipObject = ToolTipService.GetToolTip(this.AssociatedObject) as ToolTip;
            if (toolTipObject != null)
            {
                // Pointing the tooltip at the element places it there rather than at the mouse
                // position.
                toolTipObject.PlacementTarget = AssociatedObject;
                this.OpenToolTip(toolTipObject);
            }
        }

        private void OpenToolTip(ToolTip toolTip)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                toolTip.IsOpen = AssociatedObject.IsVisible && AssociatedObject.IsLoaded;
            }), DispatcherPriority.Loaded);

            CloseToolTipAfterShowDuration(toolTip);
        }

        private void CloseToolTipAfterShowDuration(ToolTip toolTip)
        {
            // The handler stops the timer on its first tick, so the close happens once,
            // ShowDuration milliseconds after the open was queued.
            var timer = new DispatcherTimer();
            var toolTipShowDurationInMilliseconds = ToolTipService.GetShowDuration(AssociatedObject);
            timer.Interval = TimeSpan.FromMilliseconds(toolTipShowDurationInMilliseconds);
            EventHelper.HandleOnce(
                (o, e) =>
                {
                    toolTip.IsOpen = false;
                    timer.Stop();
                },
                handler => { timer.Tick += handler; },
                handler => { timer.Tick -= handler; });

            timer.Start();
        }
    }
}
