/*
 * Counts nested zoom starts and ends: IsZoomingActive becomes true on any set to true, and becomes
 * false only once every true has been matched by a false.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    internal class ZoomingState
    {
        private bool zoomingActive;
        private int zoomingCount;

        public bool IsZoomingActive
        {
            get { return this.zoomingActive; }
            set
            {
                if (value)
                {
                    this.zoomingCount++;
                    this.zoomingActive = true;
                }
                else
                {
                    this.zoomingCount--;
                    // Extra false sets never push the count below zero, so a single later true
                    // reactivates zooming.
                    this.zoomingCount = Math.Max(0, this.zoomingCount);
                    if (this.zoomingCount == 0)
                    {
                        this.zoomingActive = false;
                    }
                }
            }
        }

        internal bool ZoomChangedCalled { get; set; }
    }
}
