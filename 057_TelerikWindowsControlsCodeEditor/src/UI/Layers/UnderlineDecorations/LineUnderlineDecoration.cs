/*
 * Draws a straight underline as a WPF Line across the given rectangle, optionally dashed by a
 * stored pattern. Preset instances in UnderlineDecorations are shared, so StrokeDashArray gives
 * each created Line its own new collection holding the pattern's values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers.UnderlineDecorations
{
    public class LineUnderlineDecoration : IUnderlineDecoration
    {
        private DoubleCollection strokeDashArray;

        public DoubleCollection StrokeDashArray
        {
            get
            {
                // A null pattern leaves the line solid.
                if (this.strokeDashArray == null)
                {
                    return null;
                }

                DoubleCollection result = new DoubleCollection();
                foreach (double item in this.strokeDashArray)
                {
                    double res = (double)item;
                    result.Add(res);
                }

                return result;
            }
        }

        internal LineUnderlineDecoration()
        {
        }

        internal LineUnderlineDecoration(DoubleCollection strokeDashArray)
        {
            this.strokeDashArray = strokeDashArray;
        }

        public FrameworkElement CreateUnderline(Rect rect, Brush brush)
        {
            var path = new Line();
            path.Stroke = brush;
            double y;

            // Heights above half a pixel are rounded and the top is snapped up: top 10.3 and
            // height 1.6 give thickness 2 and y = 11 + 1 + 2 = 14. Thinner heights keep exact
            // values, so height 0.4 gives y = top + 0.6.
            if (rect.Height > 0.5)
            {
                path.StrokeThickness = Math.Round(rect.Height);
                y = Math.Ceiling(rect.Top) + ((path.StrokeThickness / 2) + path.StrokeThickness);
            }
            else
            {
                path.StrokeThickness = rect.Height;
                y = rect.Top + ((path.StrokeThickness / 2) + path.StrokeThickness);
            }

            path.X1 = rect.Left;
            path.Y1 = y;

            path.X2 = rect.Right;
            path.Y2 = y;
            // Hit testing is off so the underline never intercepts mouse input over the text.
            path.IsHitTestVisible = false;

            path.StrokeDashArray = this.StrokeDashArray;

            return path;
        }
    }
}
