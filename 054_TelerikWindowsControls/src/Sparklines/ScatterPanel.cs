using System.Windows.Controls;
using System.Windows;

namespace Telerik.Windows.Controls.Sparklines
{
	/// <summary>
    /// Represents a <see cref="System.Windows.Controls.Panel"/>
	/// used by the <see cref="RadScatterSparkline"/>.
	/// </summary>
	public class ScatterPanel : Panel
	{
		/// <summary>
		/// Cached on first access, because looking up the hosting items control walks the visual
		/// tree.
		/// </summary>
		private IVirtualizingFastItemsControl itemsContainer;

        /// <summary>
        /// Access the hosting ItemsControl for this panel.
        /// </summary>
		internal IVirtualizingFastItemsControl ItemsContainer
		{
			get
			{
				if (this.itemsContainer == null)
				{
					this.itemsContainer = this.GetParentOfType<IVirtualizingFastItemsControl>();
				}
				
				return this.itemsContainer;
			}
		}

		/// <summary>
		/// Relative X origin of the visible window, subtracted from each point's relative X before
		/// scaling.
		/// </summary>
		internal double PanelOffset
		{
			get;
			set;
		}

		/// <summary>
		/// Multiplies the arranged width, so a factor of 2 lays the full data out across twice the
		/// panel width.
		/// </summary>
		internal double ZoomFactor
		{
			get;
			set;
		}

		/// <summary>
		/// Measures the layout size for a DataPointsSparklinePanel.
		/// </summary>
		/// <param name="availableSize">Measured size, based on availableSize.</param>
		/// <returns>Desired size.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			Size measuredSize = base.MeasureOverride(availableSize);

			// Each child gets the whole available size, so point markers are measured as if
			// unconstrained by their neighbours.
			foreach (UIElement child in this.Children)
			{
				child.Measure(availableSize);
			}

			return measuredSize;
		}

		/// <summary>
		/// Arranges the SparklinedataPointsPanel visual elements according to the final size.
		/// </summary>
		/// <param name="finalSize">Defines the final size available for panel.</param>
		/// <returns>Size object representing the actual size of the panel.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			//return the panel's "actual" size. It's dependent on width and height.
			Size panelUsedSize = base.ArrangeOverride(finalSize);

			// Example: width 100, zoom 2 and offset 0.25 put a point with relative X 0.5 at 200 *
			// 0.25 = 50.
			double panelWidth = finalSize.Width * ZoomFactor;
			double panelOffset = this.PanelOffset;

			//align each visible child.
			foreach (FrameworkElement child in this.ItemsContainer.VisibleContainers)
			{
				SparklineScatterDataPoint dataPoint = child.DataContext as SparklineScatterDataPoint;

				double xr = panelWidth * (dataPoint.XRelativePoint - panelOffset);
				// Y is flipped because screen Y grows downward: relative 1 maps to the top edge,
				// relative 0 to the bottom.
				double yr = (finalSize.Height - finalSize.Height * dataPoint.YRelativePoint);
				// Centres the marker on the computed point by shifting it back half its desired
				// size.
				Point relativePoint = new Point(xr - child.DesiredSize.Width / 2, yr - child.DesiredSize.Height / 2);
				child.Arrange(new Rect(relativePoint, child.DesiredSize));
			}

			return panelUsedSize;
		}
	}
}
