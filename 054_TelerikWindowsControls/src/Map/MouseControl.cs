namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// The map's mouse handling (template part PART_MouseControl): a left-button click, a drag
    /// (pan or selection, as the map's drag mode says) and the wheel are handed to the map.
    /// The control itself draws the selection rectangle at <see cref="Location"/> and
    /// <see cref="Size"/>.
    /// </summary>
    public class MouseControl : Control
    {
        /// <summary>A notch of a mouse wheel.</summary>
        private const double WheelNotch = 120;

        /// <summary>How far (pixels) the mouse moves before a press becomes a drag.</summary>
        private const double DragThreshold = 3;

        private RadMap mapControl;
        private Point? origin;
        private Location dragCenter;
        private bool dragging;
        private Size size = Size.Empty;

        public MouseControl()
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.IsHitTestVisible = false;
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>Gets or sets the map whose mouse input is handled.</summary>
        internal RadMap MapControl
        {
            get
            {
                return this.mapControl;
            }

            set
            {
                if (this.mapControl != null)
                {
                    this.mapControl.MouseLeftButtonDown -= this.MapMouseLeftButtonDown;
                    this.mapControl.MouseMove -= this.MapMouseMove;
                    this.mapControl.MouseLeftButtonUp -= this.MapMouseLeftButtonUp;
                }

                this.mapControl = value;
                if (this.mapControl != null)
                {
                    this.mapControl.MouseLeftButtonDown += this.MapMouseLeftButtonDown;
                    this.mapControl.MouseMove += this.MapMouseMove;
                    this.mapControl.MouseLeftButtonUp += this.MapMouseLeftButtonUp;
                }
            }
        }

        /// <summary>Gets or sets the top left of the selection rectangle.</summary>
        internal Point Location
        {
            get { return new Point(this.Margin.Left, this.Margin.Top); }
            set { this.Margin = new Thickness(value.X, value.Y, 0, 0); }
        }

        /// <summary>Gets or sets the size of the selection rectangle; empty hides it.</summary>
        internal Size Size
        {
            get
            {
                return this.size;
            }

            set
            {
                this.size = value;
                bool visible = !value.IsEmpty && value.Width > 0 && value.Height > 0;
                this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                if (visible)
                {
                    this.Width = value.Width;
                    this.Height = value.Height;
                }
            }
        }

        /// <summary>Ends a selection without acting on it.</summary>
        internal void CancelMouseSelection()
        {
            this.EndPress();
        }

        /// <summary>Hands a wheel turn (in notches) to the map; true when the map used it.</summary>
        internal bool HandleMouseWheel(int delta, Point point)
        {
            return this.mapControl != null && this.mapControl.OnMouseWheel(delta / WheelNotch, point);
        }

        private void MapMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                return;
            }

            this.mapControl.IsDoubleClicked = false;
            this.origin = e.GetPosition(this.mapControl);
            this.dragCenter = this.mapControl.Center;
            this.dragging = false;
            this.mapControl.CaptureMouse();
        }

        private void MapMouseMove(object sender, MouseEventArgs e)
        {
            if (this.origin == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point point = e.GetPosition(this.mapControl);
            Point start = this.origin.Value;
            if (!this.dragging && Math.Abs(point.X - start.X) < DragThreshold && Math.Abs(point.Y - start.Y) < DragThreshold)
            {
                return;
            }

            this.dragging = true;
            this.mapControl.OnMouseDrag(point, start, this.dragCenter);
        }

        private void MapMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.origin == null)
            {
                return;
            }

            Point point = e.GetPosition(this.mapControl);
            Point start = this.origin.Value;
            bool wasDrag = this.dragging;
            this.EndPress();
            if (wasDrag)
            {
                this.mapControl.OnMouseSelected(point, start);
            }
            else if (!this.mapControl.IsDoubleClicked)
            {
                this.mapControl.OnMouseClick(point);
            }
        }

        private void EndPress()
        {
            this.origin = null;
            this.dragging = false;
            this.Size = Size.Empty;
            if (this.mapControl != null && this.mapControl.IsMouseCaptured)
            {
                this.mapControl.ReleaseMouseCapture();
            }
        }
    }
}
