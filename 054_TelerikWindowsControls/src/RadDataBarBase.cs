using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.DataBars;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// The RadDataBar and RadStackedDataBar have some common properties and behaviour - these are defined here.
	/// </summary>
	public abstract class RadDataBarBase : Control
	{
		#region Dependency properties

		/// <summary>
		/// Identifies the <see cref="Minimum"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MinimumProperty =
			DependencyProperty.Register("Minimum", typeof(double), typeof(RadDataBarBase), new PropertyMetadata(0d, MinimumPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="Maximum"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum", typeof(double), typeof(RadDataBarBase), new PropertyMetadata(100d, MaximumPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="OriginValue"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OriginValueProperty =
			DependencyProperty.Register("OriginValue", typeof(double), typeof(RadDataBarBase), new PropertyMetadata(0d, OriginValuePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="BarHeightPercent"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BarHeightPercentProperty =
			DependencyProperty.Register("BarHeightPercent", typeof(double), typeof(RadDataBarBase), new PropertyMetadata(0.8d));

		/// <summary>
		/// Identifies the <see cref="AxisStroke"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisStrokeProperty =
			DependencyProperty.Register("AxisStroke", typeof(Brush), typeof(RadDataBarBase), new PropertyMetadata());

		/// <summary>
		/// Identifies the <see cref="AxisVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisVisibilityProperty =
			DependencyProperty.Register("AxisVisibility", typeof(Visibility), typeof(RadDataBarBase), new PropertyMetadata(AxisVisibilityPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="BarStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BarStyleProperty =
			DependencyProperty.Register("BarStyle", typeof(Style), typeof(RadDataBarBase), new PropertyMetadata());

		/// <summary>
		/// Identifies the <see cref="BarBorderThickness"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BarBorderThicknessProperty =
			DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(RadDataBarBase), new PropertyMetadata());

		/// <summary>
		/// This is read-only: only this class writes it, through the key, in
		/// SetAppliedAxisVisibility. Templates bind to it.
		/// </summary>
		private static readonly DependencyPropertyKey AppliedAxisVisibilityPropertyKey =
			DependencyPropertyExtensions.RegisterReadOnly("AppliedAxisVisibility", typeof(Visibility), typeof(RadDataBarBase), new PropertyMetadata());
		/// <summary>
		/// Identifies the <see cref="AppliedAxisVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AppliedAxisVisibilityProperty = AppliedAxisVisibilityPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="AxisStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisStyleProperty =
			DependencyProperty.Register("AxisStyle", typeof(Style), typeof(RadDataBarBase), new PropertyMetadata());

		/// <summary>
		/// Read-only and written only in UpdateAxisMarginAndHeight. Its Left value offsets the axis
		/// line from the control's left edge.
		/// </summary>
		private static readonly DependencyPropertyKey AppliedAxisMarginPropertyKey =
			DependencyPropertyExtensions.RegisterReadOnly("AppliedAxisMargin", typeof(Thickness), typeof(RadDataBarBase), new PropertyMetadata(new Thickness()));
		/// <summary>
		/// Identifies the <see cref="AppliedAxisMargin"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AppliedAxisMarginProperty = AppliedAxisMarginPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="UnderflowTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty UnderflowTemplateProperty =
			DependencyProperty.Register("UnderflowTemplate", typeof(DataTemplate), typeof(RadDataBarBase), new PropertyMetadata(UnderflowTemplatePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="OverflowTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OverflowTemplateProperty =
			DependencyProperty.Register("OverflowTemplate", typeof(DataTemplate), typeof(RadDataBarBase), new PropertyMetadata(OverflowTemplatePropertyChanged));

		#endregion


		/// <summary>
		/// The RadDataBar and and RadStackedDataBar have some common properties and behaviour - these are defined here.
		/// </summary>
		protected RadDataBarBase()
		{
			// The axis margin is in pixels, so it must be recomputed whenever the control's width
			// changes.
			this.SizeChanged += new SizeChangedEventHandler(this.RadDataBarBase_SizeChanged);
		}

        /// <summary>
        /// Gets or sets the Minimum.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the Minimum.")]
		public double Minimum
		{
			get
			{
				return (double)this.GetValue(RadDataBarBase.MinimumProperty);
			}
			set
			{
				this.SetValue(RadDataBarBase.MinimumProperty, value);
			}
		}

        /// <summary>
        /// Gets or sets the Maximum.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the Maximum.")]
		public double Maximum
		{
			get
			{
				return (double)this.GetValue(RadDataBarBase.MaximumProperty);
			}
			set
			{
				this.SetValue(RadDataBarBase.MaximumProperty, value);
			}
		}

        /// <summary>
        /// Gets or sets the origin value.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the origin value.")]
		public double OriginValue
		{
			get
			{
				return (double)this.GetValue(RadDataBarBase.OriginValueProperty);
			}
			set
			{
				this.SetValue(RadDataBarBase.OriginValueProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the height percent (from 0 to 1) of the bar shape.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the height percent (from 0 to 1) of the bar shape.")]
		public double BarHeightPercent
		{
			get
			{
				return (double)this.GetValue(RadDataBarBase.BarHeightPercentProperty);
			}
			set
			{
				this.SetValue(RadDataBarBase.BarHeightPercentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the stroke of the axis, which is positioned vertically at the origin value.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the stroke of the axis, which is positioned vertically at the origin value.")]
		public Brush AxisStroke
		{
			get
			{
				return (Brush)this.GetValue(RadDataBarBase.AxisStrokeProperty);
			}
			set
			{
				this.SetValue(RadDataBarBase.AxisStrokeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the visibility of the axis, which is positioned vertically at the origin value.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the visibility of the axis, which is positioned vertically at the origin value.")]
		public Visibility AxisVisibility
		{
			get
			{
				return (Visibility)this.GetValue(RadDataBarBase.AxisVisibilityProperty);
			}
			set
			{
				this.SetValue(RadDataBarBase.AxisVisibilityProperty, value);
			}
		}

		/// <summary>
		/// Gets the applied visibility for the axis. The axis is positioned vertically at the origin value.
		/// </summary>
		public Visibility AppliedAxisVisibility
		{
			get
			{
				return (Visibility)this.GetValue(RadDataBarBase.AppliedAxisVisibilityProperty);
			}
		}

		/// <summary>
		/// Gets or sets the style that is applied to the axis. The axis is the vertical line positioned at the origin value.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the style that is applied to the axis. The axis is the vertical line positioned at the origin value.")]
		public Style AxisStyle
		{
			get
			{
				return (Style)this.GetValue(RadDataBarBase.AxisStyleProperty);
			}
			set
			{
				this.SetValue(RadDataBarBase.AxisStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets the applied margin of the axis. The axis is the vertical line positioned at the origin value.
		/// </summary>
		public Thickness AppliedAxisMargin
		{
			get
			{
				return (Thickness)this.GetValue(RadDataBarBase.AppliedAxisMarginProperty);
			}
		}

        /// <summary>
        /// Gets or sets the style that is applied to the DataBarShape.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the style that is applied to the DataBarShape.")]
		public Style BarStyle
		{
			get { return (Style)GetValue(BarStyleProperty); }
			set { SetValue(BarStyleProperty, value); }
		}

        /// <summary>
        /// Gets or sets the Stroke of the DataBarShape
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the Stroke of the DataBarShape")]
		public double BarBorderThickness
		{
			get { return (double)GetValue(BarBorderThicknessProperty); }
			set { SetValue(BarBorderThicknessProperty, value); }
		}

		/// <summary>
		/// Gets or sets the UnderflowTemplate. This is used to denote that (and is shown only if) the value (in DataBar) or the negative sum (in StackedDataBar) is less than the specified Minimum.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the UnderflowTemplate. This is used to denote that (and is shown only if) the value (in DataBar) or the negative sum (in StackedDataBar) is less than the specified Minimum.")]
		public DataTemplate UnderflowTemplate
		{
			get
			{
				return (DataTemplate)this.GetValue(UnderflowTemplateProperty);
			}
			set
			{
				this.SetValue(UnderflowTemplateProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the OverflowTemplate. This is used to denote that (and is shown only if) the value (in DataBar) or the positive sum (in StackedDataBar) is greater than the specified Maximum.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the OverflowTemplate. This is used to denote that (and is shown only if) the value (in DataBar) or the positive sum (in StackedDataBar) is greater than the specified Maximum.")]
		public DataTemplate OverflowTemplate
		{
			get
			{
				return (DataTemplate)this.GetValue(OverflowTemplateProperty);
			}
			set
			{
				this.SetValue(OverflowTemplateProperty, value);
			}
		}

		/// <summary>
		/// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
		/// </summary>
		/// <param name="availableSize">The available size that parent elements can give to child elements.</param>
		/// <returns>
		/// The size that this element determines it needs during layout, based on its calculations of child element sizes.
		/// </returns>
		protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
		{
			base.MeasureOverride(availableSize);
			// An infinite constraint would be returned as the desired size and fail layout, so 0
			// is returned in that dimension instead.
			availableSize.Height = double.IsInfinity(availableSize.Height) ? 0d : availableSize.Height;
			availableSize.Width = double.IsInfinity(availableSize.Width) ? 0d : availableSize.Width;

			return availableSize;
		}

		#region On"Property"Changed methods

		/// <summary>
		/// Called when the Minimum property changed.
		/// </summary>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnMinimumPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Called when the Maximum property changed.
		/// </summary>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnMaximumPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Called when the OriginValue property changed.
		/// </summary>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnOriginValuePropertyChanged(DependencyPropertyChangedEventArgs e)
		{
		}

		#endregion


		/// <summary>
		/// Updates the data templates that are show when the value is out of the specified range.
		/// </summary>
		protected virtual void UpdateOutOfRangeTemplates()
		{
		}

		/// <summary>
		/// Normalizes the specified value in [0, 1] range according to the current Minimum and Maximum and not takes in account the specified OriginValue.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		protected double NormalizeValue(double value)
		{
			// Throws InvalidOperationException when Minimum is greater than or equal to Maximum.
			// Values outside the range fall outside [0, 1].
			return MathHelper.NormalizeValue(value, this.Minimum, this.Maximum);
		}

		/// <summary>
		/// Normalizes and coerces the specified value in [0, 1] range according to the current Minimum and Maximum.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		protected double NormalizeAndCoerceValue(double value)
		{
			double normalizedValue = this.NormalizeValue(value);
			double coercedValue = MathHelper.Coerce(normalizedValue);
			return coercedValue;
		}

		private static void MinimumPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var dataBarBase = sender as RadDataBarBase;
			// The order matters: the axis position and visibility depend on the new Minimum. The
			// virtual hook runs last, so derived classes see the base state already updated.
			dataBarBase.UpdateAxisPosition();
			dataBarBase.UpdateAxisVisibility();
			dataBarBase.UpdateOutOfRangeTemplates();
			dataBarBase.OnMinimumPropertyChanged(e);
		}

		private static void MaximumPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var dataBarBase = sender as RadDataBarBase;
			dataBarBase.UpdateAxisPosition();
			dataBarBase.UpdateAxisVisibility();
			dataBarBase.UpdateOutOfRangeTemplates();
			dataBarBase.OnMaximumPropertyChanged(e);
		}

		private static void OriginValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var dataBarBase = sender as RadDataBarBase;
			dataBarBase.UpdateAxisPosition();
			dataBarBase.UpdateAxisVisibility();
			dataBarBase.OnOriginValuePropertyChanged(e);
		}

		private static void AxisVisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var dataBarBase = sender as RadDataBarBase;
			dataBarBase.UpdateAxisVisibility();
		}

		private static void UnderflowTemplatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as RadDataBarBase).UpdateOutOfRangeTemplates();
		}

		private static void OverflowTemplatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as RadDataBarBase).UpdateOutOfRangeTemplates();
		}

		private void RadDataBarBase_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.UpdateAxisMarginAndHeight(e.NewSize.Width, e.NewSize.Height);
		}

		private void UpdateAxisPosition()
		{
			this.UpdateAxisMarginAndHeight(this.ActualWidth, this.ActualHeight);
		}

		private void UpdateAxisMarginAndHeight(double width, double height)
		{
			// With an invalid range, the method puts the axis at margin 0 and returns. It does not
			// call NormalizeValue, which would throw.
			if (!MathHelper.IsANumber(Minimum) || !MathHelper.IsANumber(Maximum) || Minimum >= Maximum)
			{
				Thickness marginToApply = new Thickness(0, 0, 0, 0);
				SetAppliedAxisMargin(marginToApply);
				return;
			}

			// BorderThickness is this control's border. Only the inner width is used to position
			// the axis.
			double availableWidtIncludingBarBorder = width - this.BorderThickness.Left - this.BorderThickness.Right;

			// Coercing the origin value keeps the axis inside the control even when OriginValue is
			// outside the range.
			double normalizedAndCoercedOriginValue = this.NormalizeAndCoerceValue(this.OriginValue);

			double rawMargin = normalizedAndCoercedOriginValue * availableWidtIncludingBarBorder;
			rawMargin = System.Math.Round(rawMargin);

			// When the origin falls on the right edge, the margin is pulled back by one pixel so
			// the axis stays visible. For example, a width of 200 with origin at Maximum gives 199
			// instead of 200.
			rawMargin = System.Math.Round(rawMargin) == System.Math.Round(availableWidtIncludingBarBorder) ? rawMargin - 1 : rawMargin;

			Thickness appliedMargin = new Thickness(rawMargin, 0, 0, 0);
			SetAppliedAxisMargin(appliedMargin);
		}

		private void UpdateAxisVisibility()
		{
			// The axis is shown only when it is requested and OriginValue lies within Minimum and
			// Maximum, inclusive. Otherwise its collapsed state overrides AxisVisibility.
			if (this.AxisVisibility == Visibility.Visible && this.Minimum <= this.OriginValue && this.OriginValue <= this.Maximum)
			{
				SetAppliedAxisVisibility(Visibility.Visible);
				return;
			}

			SetAppliedAxisVisibility(Visibility.Collapsed);
		}

		private void SetAppliedAxisVisibility(Visibility value)
		{
			this.SetValue(AppliedAxisVisibilityPropertyKey, value);
		}

		private void SetAppliedAxisMargin(Thickness value)
		{
			this.SetValue(AppliedAxisMarginPropertyKey, value);
		}
	}
}
