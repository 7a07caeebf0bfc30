/*
 * Holds a panel's scrolling state: the owning viewer, the allowed directions, the offsets, the
 * viewport and the extent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.GridView
{
    internal class ScrollData
    {
        private ScrollViewer scrollOwner;

        internal ScrollViewer ScrollOwner
        {
            get
            {
                return this.scrollOwner;
            }
            set
            {
                // Assignment only stores the viewer and has no other effect.
                if (this.scrollOwner != value)
                {
                    this.scrollOwner = value;
                }
            }
        }

        /// <summary>
        /// Starts with both scroll directions allowed and a zero computed offset.
        /// </summary>
        public ScrollData()
        {        
            this.ComputedOffset = new Vector(0, 0);
            this.AllowHorizontal = true;
            this.AllowVertical = true;
        }  
        
        internal bool AllowHorizontal { get; set; }

        internal bool AllowVertical { get; set; }

        internal Vector Offset { get; set; }

        internal Vector ComputedOffset { get; set; }

        internal Size Viewport { get; set; }

        internal Size Extent { get; set; }      
        
        /// <summary>
        /// Resets Offset, Viewport and Extent to zero. ComputedOffset, the Allow flags and
        /// ScrollOwner are kept.
        /// </summary>
        internal void ClearLayout()
        {
            this.Offset = new Vector();
            this.Viewport = this.Extent = new Size();
        }
    }
}
