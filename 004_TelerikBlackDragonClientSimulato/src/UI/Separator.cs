/*
 * Draws a gray bar that fills its whole arranged area. Its desired size is Thickness across the
 * bar and zero along it, so its length comes from the space its parent arranges it in.
 */
namespace Telerik.BlackDragon.Client.Simulator.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// A line across its element, horizontal or vertical, of the given thickness.
    /// </summary>
    public class Separator : FrameworkElement
    {
        /// <summary>
        /// Both properties use AffectsMeasure, so changing Direction or Thickness runs layout again
        /// and the bar is redrawn at the new size.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register(
            "Direction", typeof(Orientation), typeof(Separator), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            "Thickness", typeof(double), typeof(Separator), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Orientation Direction
        {
            get { return (Orientation)this.GetValue(DirectionProperty); }
            set { this.SetValue(DirectionProperty, value); }
        }

        public double Thickness
        {
            get { return (double)this.GetValue(ThicknessProperty); }
            set { this.SetValue(ThicknessProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Horizontal with Thickness 2 asks for 0 wide and 2 high. Stretched across a 300-wide
            // panel, it is arranged 300 by 2.
            return this.Direction == Orientation.Horizontal ? new Size(0, this.Thickness) : new Size(this.Thickness, 0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Gray, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
        }
    }
}
