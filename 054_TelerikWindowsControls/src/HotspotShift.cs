/*
 * Holds two points, Decrement and TransformOrigin, with no behaviour of its own.
 */
using System.Windows;
namespace Telerik.Windows.Controls
{
    internal class HotspotShift
    {
        public Point Decrement { get; set; }
        public Point TransformOrigin { get; set; }
    }
}
