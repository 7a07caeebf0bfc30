/*
 * Radial gauge base that keeps a square cell taken from OriginalSize. As RadialScale items are
 * added to or removed from Items, it sets each scale's cell size multiplier: 2×2 while the scale
 * is inside the gauge and back to 1×1 once it is removed.
 */
using System;
using System.Collections.Specialized;
using System.Windows;

namespace Telerik.Windows.Controls.Gauge
{
	public abstract class QuadrantGauge : RadRadialGauge
	{
		protected QuadrantGauge()
		{			
		}

		protected override Size CalculateCellSize()
		{
			// The base result is discarded; the returned size comes from OriginalSize instead. For
			// example, 300×200 becomes 200×200, and Size.Empty passes through unchanged.
			base.CalculateCellSize();
			Size originalSize = this.OriginalSize;
			if (!originalSize.IsEmpty)
			{
				double minSize = Math.Min(originalSize.Height, originalSize.Width);
				originalSize = new Size(minSize, minSize);
			}
			return originalSize;
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			if (e.OldItems != null)
			{
				foreach (object newItem in e.OldItems)
				{
					RadialScale radialScale = newItem as RadialScale;
					if (radialScale != null)
					{
						// Removed scales go back to a 1×1 multiplier so they size normally if
						// reused elsewhere.
						radialScale.CellSizeMultiplier = new Size(1, 1);
					}
				}
			}
			if (e.NewItems != null)
			{
				foreach (object newItem in e.NewItems)
				{
					RadialScale radialScale = newItem as RadialScale;
					if (radialScale != null)
					{
						radialScale.CellSizeMultiplier = new Size(2, 2);
					}
				}
			}
			else 
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				// A Reset carries no NewItems, so every item still present is scanned and given
				// the 2×2 multiplier again.
				foreach (object newItem in this.Items)
				{
					RadialScale radialScale = newItem as RadialScale;
					if (radialScale != null)
					{
						radialScale.CellSizeMultiplier = new Size(2, 2);
					}
				}
			}
		}
	}
}
