/*
 * Radial gauge base that sets each scale's cell size multiplier as RadialScale items enter or
 * leave Items: 2×2 while the scale is in the gauge and back to 1×1 once removed. Cell sizing is
 * left to derived classes.
 */
using System.Collections.Specialized;
using System.Windows;

namespace Telerik.Windows.Controls.Gauge
{
	public abstract class SemicircleGauge : RadRadialGauge
	{
		protected SemicircleGauge()
		{
		}

		#region Protected Methods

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
				// A Reset carries no NewItems, so every remaining item is given the 2×2 multiplier
				// again.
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
		#endregion Protected Methods
	}
}
