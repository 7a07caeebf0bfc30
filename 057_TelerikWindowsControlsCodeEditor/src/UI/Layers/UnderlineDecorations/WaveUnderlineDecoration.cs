/*
 * Builds a zigzag underline as a Path polyline with stroke thickness 1. The baseline lies two
 * rectangle heights below the rectangle's top, and the points alternate one height above and below
 * it, spaced two heights apart. The last segment stops at the rectangle's right edge.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers.UnderlineDecorations
{
    public class WaveUnderlineDecoration : IUnderlineDecoration
    {
        internal WaveUnderlineDecoration()
        {
        }

        public FrameworkElement CreateUnderline(Rect rect, Brush brush)
        {
            var path = new Path();

            var pathGeometry = new PathGeometry();
            var pathFigure = new PathFigure();

            path.Stroke = brush;
            path.StrokeThickness = 1;

            var amplitude = rect.Height;
            var x = rect.X;
            var waveLength = rect.Height * 2;
            var y = rect.Y + 2 * amplitude;

            pathFigure.StartPoint = new Point(x, y + amplitude);

            // For a rect at X 0, Y 10, width 9, height 1, the baseline is 12 and the points are
            // (0,13), (2,11), (4,13), (6,11), (8,13). x then reaches 10 and steps back to 8, so
            // remainingLength 0.5 gives lastAmplitude 0 and an end point at (9,12).
            x += waveLength;
            amplitude = -amplitude;

            while (x < rect.Right)
            {
                var lineSegment = new LineSegment();
                lineSegment.Point = new Point(x, y + amplitude);
                pathFigure.Segments.Add(lineSegment);
                x += waveLength;
                amplitude = -amplitude;
            }

            Point lastPoint = new Point();
            lastPoint.X = rect.Right;

            x -= waveLength;

            var remainingLength = (rect.Right - x) / waveLength;

            var lastAmplitude = remainingLength - 0.5;

            lastPoint.Y = y + (lastAmplitude * amplitude);

            var lastSegment = new LineSegment();
            lastSegment.Point = lastPoint;
            pathFigure.Segments.Add(lastSegment);

            pathGeometry.Figures.Add(pathFigure);
            path.Data = pathGeometry;

            path.IsHitTestVisible = false;

            return path;
        }
    }
}
