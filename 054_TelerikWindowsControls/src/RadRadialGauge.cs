using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// Represents base for the Radial gauges.
	/// </summary>
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadRadialGauge : GaugeBase
	{
		/// <summary>
		/// Inner and outer thicknesses are plain doubles, unlike the Thickness on the linear gauge,
		/// so every side gets the same value.
		/// </summary>
		public static readonly DependencyProperty InnerBackgroundProperty;
		public static readonly DependencyProperty InnerBorderBrushProperty;
		public static readonly DependencyProperty InnerBorderThicknessProperty;
		public static readonly DependencyProperty OuterBackgroundProperty;
		public static readonly DependencyProperty OuterBorderBrushProperty;
		public static readonly DependencyProperty OuterBorderThicknessProperty;

		/// <summary>
		/// Registered in the static constructor so each field is set before the default style key
		/// override below runs.
		/// </summary>
		static RadRadialGauge()
		{
			 InnerBackgroundProperty = DependencyProperty.Register(
				"InnerBackground",
				typeof(Brush),
				typeof(RadRadialGauge),
				new PropertyMetadata());

			 InnerBorderBrushProperty = DependencyProperty.Register(
				"InnerBorderBrush",
				typeof(Brush),
				typeof(RadRadialGauge),
				new PropertyMetadata());

			 InnerBorderThicknessProperty = DependencyProperty.Register(
				"InnerBorderThickness",
				typeof(double),
				typeof(RadRadialGauge),
				new PropertyMetadata());

			 OuterBackgroundProperty = DependencyProperty.Register(
				"OuterBackground",
				typeof(Brush),
				typeof(RadRadialGauge),
				new PropertyMetadata());

			 OuterBorderBrushProperty = DependencyProperty.Register(
				"OuterBorderBrush",
				typeof(Brush),
				typeof(RadRadialGauge),
				new PropertyMetadata());

			 OuterBorderThicknessProperty = DependencyProperty.Register(
				"OuterBorderThickness",
				typeof(double),
				typeof(RadRadialGauge),
				new PropertyMetadata());

			// Makes the WPF default style lookup use the template keyed to this type for a full
			// round gauge.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadRadialGauge), new FrameworkPropertyMetadata(typeof(RadRadialGauge)));
		}

		#region Constructors

		public RadRadialGauge()
		{

		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets or sets the inner background.
		/// </summary>
		/// <value>The inner background.</value>
		public Brush InnerBackground
		{
			get
			{
				return (Brush)this.GetValue(InnerBackgroundProperty);
			}
			set
			{
				this.SetValue(InnerBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the inner border brush.
		/// </summary>
		/// <value>The inner border brush.</value>
		public Brush InnerBorderBrush
		{
			get
			{
				return (Brush)this.GetValue(InnerBorderBrushProperty);
			}
			set
			{
				this.SetValue(InnerBorderBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the inner border thickness.
		/// </summary>
		/// <value>The inner border thickness.</value>
		public double InnerBorderThickness
		{
			get
			{
				return (double)this.GetValue(InnerBorderThicknessProperty);
			}
			set
			{
				this.SetValue(InnerBorderThicknessProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the outer background.
		/// </summary>
		/// <value>The outer background.</value>
		public Brush OuterBackground
		{
			get
			{
				return (Brush)this.GetValue(OuterBackgroundProperty);
			}
			set
			{
				this.SetValue(OuterBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the outer border brush.
		/// </summary>
		/// <value>The outer border brush.</value>
		public Brush OuterBorderBrush
		{
			get
			{
				return (Brush)this.GetValue(OuterBorderBrushProperty);
			}
			set
			{
				this.SetValue(OuterBorderBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the outer border thickness.
		/// </summary>
		/// <value>The outer border thickness.</value>
		public double OuterBorderThickness
		{
			get
			{
				return (double)this.GetValue(OuterBorderThicknessProperty);
			}
			set
			{
				this.SetValue(OuterBorderThicknessProperty, value);
			}
		}

		#endregion Properties

		#region Protected Methods

		/// <summary>
		/// Calculates protected area for drawing.
		/// </summary>
		protected override Size CalculateCellSize()
		{
			Size cellSize = base.CalculateCellSize();
			if (!cellSize.IsEmpty)
			{
				double minSize = Math.Min(cellSize.Height, cellSize.Width);
				cellSize = new Size(minSize, minSize);
			}
			return cellSize;
		}

		/// <summary>
		/// Applies the default style key when the gauge is initialized.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Sets the default style key through StyleManager after initialization so that theming
			// applies to this type.
			StyleManager.SetDefaultStyleKey(this, typeof(RadRadialGauge));
		}

		#endregion Protected Methods	
	}
}
