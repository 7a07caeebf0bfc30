namespace Telerik.Windows.Controls.Map
{
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Work-arounds for the look of the map's controls.
    /// </summary>
    internal static class HACKS
    {
        /// <summary>
        /// Lets the drop-down popup of a button draw without its own background, so the popup's
        /// content shows its rounded corners and shadow.
        /// </summary>
        public static void ForceTransparentPopupBackgroundOnDropDownButton(RadDropDownButton button)
        {
            if (button == null || button.DropDownPopup == null)
            {
                return;
            }

            button.DropDownPopup.AllowsTransparency = true;
            Control content = button.DropDownPopup.Child as Control;
            if (content != null)
            {
                content.Background = Brushes.Transparent;
            }
        }
    }

    /// <summary>
    /// Computes the screen geometry of map shapes off the UI thread; the shapes hand their
    /// change notifications back to their cell's dispatcher.
    /// </summary>
    internal static class ShapeCoordinatesProcessor
    {
        public static void EnqueueProcess(MapShapeData data, int zoomLevel)
        {
            ThreadPool.QueueUserWorkItem(state => data.CalculateScreenGeometry(zoomLevel));
        }
    }
}
