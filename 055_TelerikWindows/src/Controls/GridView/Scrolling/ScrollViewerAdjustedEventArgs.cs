/*
 * Event arguments that carry one settable Point, set at construction, describing an adjustment.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.GridView.Scrolling
{
    internal class ScrollViewerAdjustedEventArgs : EventArgs
    {
        public ScrollViewerAdjustedEventArgs(Point adjustment)
        {
            this.Adjustment = adjustment;
        }

        public Point Adjustment { get; set; }
    }
}
