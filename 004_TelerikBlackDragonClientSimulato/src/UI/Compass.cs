/*
 * Draws a white disc with a gray rim, sized to the smaller side of the element. A needle runs
 * through its center: red toward Heading and gray opposite.
 */
namespace Telerik.BlackDragon.Client.Simulator.UI
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// A compass rose whose needle points to the heading, in degrees clockwise from north.
    /// </summary>
    public class Compass : FrameworkElement
    {
        /// <summary>
        /// AffectsRender makes every Heading change redraw the needle.
        /// </summary>
        public static readonly DependencyProperty HeadingProperty = DependencyProperty.Register(
            "Heading", typeof(double), typeof(Compass), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double Heading
        {
            get { return (double)this.GetValue(HeadingProperty); }
            set { this.SetValue(HeadingProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Taking the radius from the smaller side keeps the disc inside the element: 120 by 80
            // gives radius 40.
            var radius = Math.Min(this.ActualWidth, this.ActualHeight) / 2;
            var center = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            drawingContext.DrawEllipse(Brushes.White, new Pen(Brushes.Gray, 1), center, radius - 1, radius - 1);

            var angle = this.Heading * Math.PI / 180;
            // Sine gives x and minus cosine gives y because screen y grows downward. Heading 0
            // points up and heading 90 points right. The needle stops 4 short of the radius.
            var tip = new Point(center.X + Math.Sin(angle) * (radius - 4), center.Y - Math.Cos(angle) * (radius - 4));
            var tail = new Point(center.X - Math.Sin(angle) * (radius - 4), center.Y + Math.Cos(angle) * (radius - 4));
            drawingContext.DrawLine(new Pen(Brushes.Red, 3), center, tip);
            drawingContext.DrawLine(new Pen(Brushes.Gray, 3), center, tail);
        }
    }
}
