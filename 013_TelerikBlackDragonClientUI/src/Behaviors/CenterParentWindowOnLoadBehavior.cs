/*
 * Centers a window over its parent window after an element inside it has loaded, using Loaded so
 * that the window's ActualWidth and ActualHeight are available.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behaviors helps to center a window relatively to its parent window.
    /// </summary>
    public class CenterParentWindowOnLoadBehavior : Behavior<FrameworkElement>
    {
        #region Protected methods

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += OnAssociatedLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.Loaded -= OnAssociatedLoaded;
        }

        #endregion Protected methods

        #region Private methods

        private void OnAssociatedLoaded(object sender, EventArgs e)
        {
            var window = ((DependencyObject)sender).ParentOfType<Window>();
            // Elements that are not hosted in a Window are left alone.
            if (window != null)
            {
                // Present window relatively to its parent window
                var parentWindow = window.ParentOfType<Window>() ?? Application.Current.MainWindow;
                if (parentWindow != null)
                {
                    // This uses the parent's Width and Height against this window's ActualWidth
                    // and ActualHeight: an 800-wide parent at Left 100 and a 400-wide window give
                    // Left = 100 + (800 - 400) / 2 = 300.
                    window.Left = parentWindow.Left + (parentWindow.Width - window.ActualWidth) / 2;
                    window.Top = parentWindow.Top + (parentWindow.Height - window.ActualHeight) / 2;
                }
            }
        }

        #endregion Private methods
    }
}
