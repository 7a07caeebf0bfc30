/*
 * Abstract base for linear gauges that adds three dependency properties for the outer background,
 * border brush and border thickness. Each has a CLR wrapper that reads and writes through GetValue
 * and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
	public abstract class LinearGauge : GaugeBase
	{
		/// <summary>
		/// These are registered with empty metadata: there is no explicit default and no change
		/// callback, so setting them runs no code in this class.
		/// </summary>
		public static readonly DependencyProperty OuterBackgroundProperty = DependencyProperty.Register("OuterBackground", typeof(Brush), typeof(LinearGauge), new PropertyMetadata());
		public static readonly DependencyProperty OuterBorderBrushProperty = DependencyProperty.Register("OuterBorderBrush", typeof(Brush), typeof(LinearGauge), new PropertyMetadata());
		public static readonly DependencyProperty OuterBorderThicknessProperty = DependencyProperty.Register("OuterBorderThickness", typeof(Thickness), typeof(LinearGauge), new PropertyMetadata());

		protected LinearGauge()
		{
		}

		public Brush OuterBackground
		{
			get
			{
				return (Brush)this.GetValue(LinearGauge.OuterBackgroundProperty);
			}
			set
			{
				this.SetValue(LinearGauge.OuterBackgroundProperty, value);
			}
		}

		public Brush OuterBorderBrush
		{
			get
			{
				return (Brush)this.GetValue(LinearGauge.OuterBorderBrushProperty);
			}
			set
			{
				this.SetValue(LinearGauge.OuterBorderBrushProperty, value);
			}
		}

		public Thickness OuterBorderThickness
		{
			get
			{
				return (Thickness)this.GetValue(LinearGauge.OuterBorderThicknessProperty);
			}
			set
			{
				this.SetValue(LinearGauge.OuterBorderThicknessProperty, value);
			}
		}
	}
}
