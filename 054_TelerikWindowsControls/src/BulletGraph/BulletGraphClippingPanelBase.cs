using System;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Provides the base class to the panel used in a <see cref="RadBulletGraphBase"/>.
    /// The arrangements of the children depend on their Value and the <see cref="RadBulletGraphBase.Range" />.<para/>
    /// The children cannot exceed it's parent clipping area.
    /// </summary>
    public abstract class BulletGraphClippingPanelBase : BulletGraphPanelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulletGraphClippingPanelBase" /> class.
        /// </summary>
        protected BulletGraphClippingPanelBase()
        {
            // The clip is rebuilt on each size change so it always matches the panel's current
            // bounds.
            this.SizeChanged += new SizeChangedEventHandler(this.OnSizeChanged);
        }

        /// <summary>
        /// Called when the panel size changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RectangleGeometry geometry = new RectangleGeometry();
            // The clip starts at the panel's own origin; for a 200 by 20 panel it is the rect 0,0
            // to 200,20.
            geometry.Rect = new Rect(new Point(0, 0), e.NewSize);

            this.Clip = geometry;
        }
    }
}
