using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The picture of a dragged header or group cell: a copy of the element's look, with a
    /// "no drop" mark that shows near the pointer where a drop is not possible.
    /// </summary>
    public class DraggedElement : Grid
    {
        private readonly Canvas noDropLayer = new Canvas { IsHitTestVisible = false };
        private readonly FrameworkElement noDropMark;

        public DraggedElement(FrameworkElement source)
        {
            this.IsHitTestVisible = false;
            this.Width = source.ActualWidth;
            this.Height = source.ActualHeight;
            this.Children.Add(new Rectangle { Fill = new VisualBrush(source) { Stretch = Stretch.None }, Opacity = 0.8 });
            this.noDropMark = new Grid
            {
                Width = 16,
                Height = 16,
                Visibility = Visibility.Collapsed,
                Children =
                {
                    new Ellipse { Stroke = Brushes.Red, StrokeThickness = 2 },
                    new Line { X1 = 3, Y1 = 3, X2 = 13, Y2 = 13, Stroke = Brushes.Red, StrokeThickness = 2 },
                },
            };
            this.noDropLayer.Children.Add(this.noDropMark);
            this.Children.Add(this.noDropLayer);
        }

        /// <summary>
        /// Shows the "no drop" mark at the point (relative to the picture).
        /// </summary>
        public void ShowNoCursor(Point position)
        {
            Canvas.SetLeft(this.noDropMark, position.X);
            Canvas.SetTop(this.noDropMark, position.Y);
            this.noDropMark.Visibility = Visibility.Visible;
        }

        public void HideNoCursor()
        {
            this.noDropMark.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Makes the drag cue of a header or group cell and finds its picture again.
    /// </summary>
    internal static class DragDropHelper
    {
        /// <summary>
        /// A cue (a grid holding the element's picture) to show under the pointer while the element is dragged.
        /// </summary>
        public static Grid CreateDragCue(FrameworkElement element)
        {
            var cue = new Grid { IsHitTestVisible = false };
            cue.Children.Add(new DraggedElement(element));
            return cue;
        }

        /// <summary>
        /// The picture within a cue made by CreateDragCue, or null.
        /// </summary>
        public static DraggedElement GetElement(Grid dragCue)
        {
            return dragCue != null ? dragCue.Children.OfType<DraggedElement>().FirstOrDefault() : null;
        }
    }
}
