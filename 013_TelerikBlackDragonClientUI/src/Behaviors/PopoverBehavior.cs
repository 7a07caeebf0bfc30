/*
 * Turns a Popup into a popover that opens below its placement target, or above it as a fallback,
 * with an arrow pointing at the target's centre. On Loaded the popup's child is wrapped in a
 * ContentControl styled by PopoverStyle, whose template supplies PART_TopArrow and
 * PART_BottomArrow. On Opened the side the popup landed on decides which arrow shows, and that
 * arrow's left margin is shifted to sit under the target's centre. Closed hides the arrow again,
 * and detaching puts the original child back into the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    public class PopoverBehavior : Behavior<Popup>
    {
        public static readonly DependencyProperty PopoverStyleProperty = 
            DependencyProperty.Register(nameof(PopoverStyle), typeof(Style), typeof(PopoverBehavior));

        public Style PopoverStyle
        {
            get => (Style)GetValue(PopoverStyleProperty);
            set => SetValue(PopoverStyleProperty, value);
        }

        private ContentControl popover;
        private Lazy<FrameworkElement> topArrow;
        private Lazy<FrameworkElement> bottomArrow;
        private FrameworkElement visibleArrow;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Custom placement hands positioning to PlacePopup, and transparency lets any area
            // outside the styled content show through.
            AssociatedObject.Placement = PlacementMode.Custom;
            AssociatedObject.CustomPopupPlacementCallback = PlacePopup;
            AssociatedObject.AllowsTransparency = true;

            AssociatedObject.Opened += OnPopupOpened;
            AssociatedObject.Closed += OnPopupClosed;
            AssociatedObject.Loaded += OnPopupLoaded;
        }

        private void OnPopupLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the child is wrapped only if it is not already
            // the popover.
            if (this.popover != null && AssociatedObject.Child == this.popover)
            {
                return;
            }

            var content = AssociatedObject.Child;
            AssociatedObject.Child = null;

            this.popover = new ContentControl { Content = content };
            // The binding makes later changes to PopoverStyle restyle the popover.
            popover.SetBinding(FrameworkElement.StyleProperty, new Binding("PopoverStyle") { Source = this });
            AssociatedObject.Child = popover;

            // Lazy defers the template lookups until the popup first opens, because the template
            // may not be applied yet when Loaded runs.
            this.topArrow = new Lazy<FrameworkElement>(() 
                => popover.Template.FindName("PART_TopArrow", popover) as FrameworkElement);
            this.bottomArrow = new Lazy<FrameworkElement>(() 
                => popover.Template.FindName("PART_BottomArrow", popover) as FrameworkElement);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Opened -= OnPopupOpened;
            AssociatedObject.Closed -= OnPopupClosed;
            AssociatedObject.Loaded -= OnPopupLoaded;

            var content = (UIElement)popover.Content;
            popover.Content = null;

            AssociatedObject.Child = content;
            AssociatedObject.CustomPopupPlacementCallback = null;

            base.OnDetaching();
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            var target = (FrameworkElement)AssociatedObject.PlacementTarget;
            var popoverRelativeToTarget = popover.TranslatePoint(new Point(0, 0), target);

            // A negative Y means the popup sits above the target (the second placement), so the
            // arrow must be on its bottom edge.
            if (popoverRelativeToTarget.Y < 0)
            {
                this.visibleArrow = this.bottomArrow.Value;
            }
            else
            {
                this.visibleArrow = this.topArrow.Value;
            }
            this.visibleArrow.Visibility = Visibility.Visible;
            // An arrow that has just become visible may not have been measured yet; forcing layout
            // gives ApplyDisplacement a real width.
            if (visibleArrow.ActualWidth == 0)
            {
                this.visibleArrow.UpdateLayout();
            }

            this.ApplyDisplacement(popoverRelativeToTarget, target);
        }

        private void ApplyDisplacement(Point popoverRelativeToTarget, FrameworkElement target)
        {
            // Centres the arrow under the target. For example, with the popover 40 left of the
            // target, target width 100 and arrow width 20: 40 + 50 - 10 = 80. The result is kept
            // between 0 and popover width minus arrow width, so the arrow stays inside the
            // popover.
            double marginLeft = popoverRelativeToTarget.X * (-1) + target.ActualWidth / 2 - visibleArrow.ActualWidth / 2;
            if (marginLeft < 0)
            {
                marginLeft = 0;
            }
            else
            {
                marginLeft = Math.Min(marginLeft, this.popover.ActualWidth - visibleArrow.ActualWidth);
            }

            this.visibleArrow.Margin = new Thickness(marginLeft, 0, 0, 0);
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            visibleArrow.Visibility = Visibility.Collapsed;
            // The margin is reset so the next opening starts from a zero offset.
            visibleArrow.Margin = default(Thickness);
        }

        /// <summary>
        /// WPF tries these placements in order: first below the target, then above it if there is
        /// no room below. Both are horizontally centred on the target.
        /// </summary>
        private static CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            var horizontalOffset = targetSize.Width / 2 - popupSize.Width / 2;
            return new[]
                { 
                    new CustomPopupPlacement(new Point(horizontalOffset, targetSize.Height), PopupPrimaryAxis.Horizontal),
                    new CustomPopupPlacement(new Point(horizontalOffset, -popupSize.Height), PopupPrimaryAxis.Horizontal), 
                };
        }
    }
}
