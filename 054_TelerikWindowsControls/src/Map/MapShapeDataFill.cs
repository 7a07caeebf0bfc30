/*
 * Keeps plain colors and stroke settings and turns them into a MapShapeFill. Both colors become
 * new SolidColorBrush instances, and the remaining stroke values are copied across as they are.
 */
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    public class MapShapeDataFill
    {
        public Color FillColor { get; set; }

        public Color StrokeColor { get; set; }

        public double[] StrokeDashArray { get; set; }

        public PenLineCap StrokeDashCap { get; set; }

        public double StrokeDashOffset { get; set; }

        public PenLineCap StrokeEndLineCap { get; set; }

        public PenLineJoin StrokeLineJoin { get; set; }

        public double StrokeMiterLimit { get; set; }

        public PenLineCap StrokeStartLineCap { get; set; }

        public double StrokeThickness { get; set; }

        internal MapShapeFill GetMapShapeFill()
        {
            MapShapeFill mapShapeFill = new MapShapeFill()
            {
                Fill = new SolidColorBrush(this.FillColor),
                Stroke = new SolidColorBrush(this.StrokeColor),
                StrokeDashCap = this.StrokeDashCap,
                StrokeDashOffset = this.StrokeDashOffset,
                StrokeEndLineCap = this.StrokeEndLineCap,
                StrokeLineJoin = this.StrokeLineJoin,
                StrokeMiterLimit = this.StrokeMiterLimit,
                StrokeStartLineCap = this.StrokeStartLineCap,
                StrokeThickness = this.StrokeThickness,
            };

            // A dash array is set only when one was given; otherwise the new fill keeps its own
            // default for StrokeDashArray.
            if (this.StrokeDashArray != null)
            {
                DoubleCollection doubleCollection = new DoubleCollection(this.StrokeDashArray);
                mapShapeFill.StrokeDashArray = doubleCollection;
            }

            return mapShapeFill;
        }
    }
}
