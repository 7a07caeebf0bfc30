using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.Windows.Controls.Sparklines;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using Telerik.Windows.Data;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// Represents a minimal <see cref="RadSparkline"/> element that provides a way to visually represent in a minimal
	/// and data-rich way the data position of a data set against time. Each point is plotted on a distinct horizontal position.
	/// </summary>
	[TelerikToolboxCategory("Visualization")]
	[TemplatePart(Name = "PART_IndicatorsContainer", Type = typeof(IndicatorsContainer))]
	public class RadScatterSparkline : RadItemDrawnSparklineBase, ISupportsNormalRange
	{
		/// <summary>
        /// Identifies the <see cref="NormalRangeBottom" /> property.
		/// </summary>
		public static readonly DependencyProperty NormalRangeBottomProperty =
			DependencyProperty.Register("NormalRangeBottom", typeof(double), typeof(RadScatterSparkline), new PropertyMetadata(double.NaN, OnNormalRangePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="NormalRangeFill" /> property.
		/// </summary>
		public static readonly DependencyProperty NormalRangeFillProperty =
			DependencyProperty.Register("NormalRangeFill", typeof(Brush), typeof(RadScatterSparkline), new PropertyMetadata());

		/// <summary>
		/// Identifies the <see cref="NormalRangeRect" /> property.
		/// </summary>
		public static readonly DependencyProperty NormalRangeRectProperty =
			DependencyProperty.Register("NormalRangeRect", typeof(Rect), typeof(RadScatterSparkline), new PropertyMetadata());

		/// <summary>
        /// Identifies the <see cref="NormalRangeTop" /> property.
		/// </summary>
		public static readonly DependencyProperty NormalRangeTopProperty =
			DependencyProperty.Register("NormalRangeTop", typeof(double), typeof(RadScatterSparkline), new PropertyMetadata(double.NaN, OnNormalRangePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="NormalRangeVisibility" /> property.
		/// </summary>
		public static readonly DependencyProperty NormalRangeVisibilityProperty =
			DependencyProperty.Register("NormalRangeVisibility", typeof(Visibility), typeof(RadScatterSparkline), new PropertyMetadata(Visibility.Collapsed));

		/// <summary>
		/// Identifies the <see cref="ShowNormalRange" /> property.
		/// </summary>
		public static readonly DependencyProperty ShowNormalRangeProperty =
			DependencyProperty.Register("ShowNormalRange", typeof(bool), typeof(RadScatterSparkline), new PropertyMetadata(true, OnShowNormalRangeChanged));

		/// <summary>
		/// Registers the default style key so WPF looks up the theme style keyed to this type
		/// rather than to the base sparkline.
		/// </summary>
		static RadScatterSparkline()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(RadScatterSparkline),
				new FrameworkPropertyMetadata(typeof(RadScatterSparkline)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RadScatterSparkline"/> class.
		/// </summary>
		public RadScatterSparkline()
		{
		}

		/// <summary>
		/// Gets or sets the normal range bottom
		/// </summary>
		[Description("Gets or sets the normal range bottom")]
		public double NormalRangeBottom
		{
			get
			{
				return (double)this.GetValue(NormalRangeBottomProperty);
			}
			set
			{
				this.SetValue(NormalRangeBottomProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the normal range brush
		/// </summary>
		[Description("Gets or sets the normal range brush")]
		public Brush NormalRangeFill
		{
			get
			{
				return (Brush)this.GetValue(NormalRangeFillProperty);
			}
			set
			{
				this.SetValue(NormalRangeFillProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the normal range top
		/// </summary>
		[Description("Gets or sets the normal range top")]
		public double NormalRangeTop
		{
			get
			{
				return (double)this.GetValue(NormalRangeTopProperty);
			}
			set
			{
				this.SetValue(NormalRangeTopProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show normal range
		/// </summary>
		[Description("Gets or sets a value indicating whether to show normal range")]
		public bool ShowNormalRange
		{
			get
			{
				return (bool)this.GetValue(ShowNormalRangeProperty);
			}
			set
			{
				this.SetValue(ShowNormalRangeProperty, value);
			}
		}

		/// <summary>
		/// Gets the normal range rectangle
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Rect NormalRangeRect
		{
			get
			{
				return (Rect)this.GetValue(NormalRangeRectProperty);
			}
			private set
			{
				this.SetValue(NormalRangeRectProperty, value);
			}
		}

		/// <summary>
		/// Gets the visibility of the normal range
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Visibility NormalRangeVisibility
		{
			get
			{
				return (Visibility)this.GetValue(NormalRangeVisibilityProperty);
			}
            protected set
			{
				this.SetValue(NormalRangeVisibilityProperty, value);
			}
		}


		/// <summary>
		/// Assumes the indicators container is a ScatterContainer; any other container type makes
		/// the cast yield null and the property access throw.
		/// </summary>
		private ScatterPanel ScatterPanel
		{
			get
			{
				if (IndicatorsContainer != null)
				{
					return (this.IndicatorsContainer as ScatterContainer).ScatterPanel;
				}

				return null;
			}
		}

		/// <summary>
		/// Generates a new DataPointsCollectionView for the given source
		/// </summary>
		/// <param name="newSource"></param>
		/// <returns></returns>
		internal override IDataPointsCollectionView<SparkDataPoint> GenerateDataPointsView(IEnumerable newSource)
		{
			return new DataPointsCollectionView<SparklineScatterDataPoint>(newSource);
		}

		/// <summary>
		/// Pushes the current zoom and horizontal origin to the scatter panel so the next arrange
		/// positions points in the visible window.
		/// </summary>
		internal override void UpdateItemsPanelsZoomSettings()
		{
			base.UpdateItemsPanelsZoomSettings();
			ScatterPanel panel = ScatterPanel;
			if (panel != null)
			{
				panel.ZoomFactor = this.ZoomFactor;
				panel.PanelOffset = this.VisibleXRangeOrigin;
			}
		}

		protected override void OnDataChanged()
		{
			base.OnDataChanged();
			// The band rectangle depends on both the data's Y range and the rendered size, so it
			// is recomputed whenever either changes.
			this.NormalRangeRect = this.CalculateNormalRect(this.RenderSize, YRange);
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
			StyleManager.SetDefaultStyleKey(this, typeof(RadScatterSparkline));
		}

		/// <summary>
        /// Called when the size changes.
		/// </summary>
		protected override void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			base.OnSizeChanged(sender, e);
			// Keeps the shaded normal band in step with the new render size.
			this.NormalRangeRect = this.CalculateNormalRect(this.RenderSize, YRange);
		}

		/// <summary>
		/// Shared callback for NormalRangeTop and NormalRangeBottom; rebuilds the band rectangle
		/// and then recomputes its visibility, since either bound may have gone to or from NaN.
		/// </summary>
		private static void OnNormalRangePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			RadScatterSparkline sparkline = sender as RadScatterSparkline;
			sparkline.NormalRangeRect = sparkline.CalculateNormalRect(sparkline.RenderSize, sparkline.YRange);
			sparkline.ToggleNormalRangeVisibility();
		}

		/// <summary>
		/// Only visibility depends on ShowNormalRange, so the rectangle is not recomputed here.
		/// </summary>
		private static void OnShowNormalRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			RadScatterSparkline sparkline = sender as RadScatterSparkline;
			sparkline.ToggleNormalRangeVisibility();
		}

		private void ToggleNormalRangeVisibility()
		{
			// The band shows when ShowNormalRange is true and at least one bound is set; both
			// bounds left at their NaN default keep it collapsed.
			bool showNormalRange = this.ShowNormalRange && (!double.IsNaN(this.NormalRangeTop) || !double.IsNaN(this.NormalRangeBottom));

			if (showNormalRange)
			{
				this.NormalRangeVisibility = Visibility.Visible;
			}
			else
			{
				this.NormalRangeVisibility = Visibility.Collapsed;
			}
		}
	}
}
