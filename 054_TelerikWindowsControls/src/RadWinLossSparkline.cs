using System;
using System.Collections.Generic;
using Telerik.Windows.Controls.Sparklines;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Data;
using System.Collections;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// Represents a minimal <see cref="RadSparkline"/> element that provides a way to visually represent positive or negative data points, 
	/// similar in appearance to a column sparkline. 
	/// </summary>
	[TelerikToolboxCategory("Visualization")]
	[TemplatePart(Name = "PART_IndicatorsContainer", Type = typeof(ColumnsContainer))]
	public class RadWinLossSparkline : RadColumnSparkline
	{
		/// <summary>
		/// Registers the default style key so the win/loss theme style is used instead of the
		/// column sparkline's.
		/// </summary>
		static RadWinLossSparkline()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				   typeof(RadWinLossSparkline),
				   new FrameworkPropertyMetadata(typeof(RadWinLossSparkline)));
		}

		/// <summary>
        /// Initializes a new instance of the <see cref="RadWinLossSparkline"/> class.
		/// </summary>
		public RadWinLossSparkline()
		{
			// Win/loss charts always colour their negative points, so the negative indicators are
			// on from construction.
			this.ShowNegativePointIndicators = true;
		}

		/// <summary>
		/// Generates a new DataPointsCollectionView for the given source
		/// </summary>
		/// <param name="newSource"></param>
		/// <returns></returns>
		internal override IDataPointsCollectionView<SparkDataPoint> GenerateDataPointsView(IEnumerable newSource)
		{
			return new DataPointsCollectionView<SparklineWinLossDataPoint>(newSource);
		}

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event.
        /// This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true
        /// internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(RadWinLossSparkline));
		}

		/// <summary>
		/// Fixes the zero baseline at half the height regardless of the data, e.g. a height of 40
		/// puts zero at y = 20, so wins and losses extend equally above and below.
		/// </summary>
		protected override void CalculateYPosition()
		{
			this.ZeroYPosition = this.ActualHeight - 0.5 * this.ActualHeight;
		}
	}
}
