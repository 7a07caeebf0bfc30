using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
	/// <summary>
	/// Represents an indicator of the mouse location on the map.
	/// </summary>
	[TemplatePart(Name = IndicatorTextBlockPartName, Type = typeof(Control))]
	public class MapMouseLocationIndicator : MapBaseControl
	{
		private const string IndicatorTextBlockPartName = "PART_TextBlock";

		/// <summary>
		/// Identifies the <see cref="LocationFormat"/>
		/// </summary>
		public static readonly DependencyProperty LocationFormatProperty =
			DependencyProperty.Register("LocationFormat", typeof(LocationFormat), typeof(MapMouseLocationIndicator),
			new PropertyMetadata(Telerik.Windows.Controls.Map.LocationFormat.Geographical));

		/// <summary>
		/// Identifies the IndicatorLabelBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty IndicatorLabelBackgroundProperty =
			DependencyProperty.Register("IndicatorLabelBackground", typeof(Brush), typeof(MapMouseLocationIndicator), new PropertyMetadata());

		/// <summary>
		/// Identifies the IndicatorLabelBorderBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty IndicatorLabelBorderBrushProperty =
			DependencyProperty.Register("IndicatorLabelBorderBrush", typeof(Brush), typeof(MapMouseLocationIndicator), new PropertyMetadata());

		/// <summary>
		/// Identifies the StrokeThickness dependency property.
		/// </summary>
		public static readonly DependencyProperty StrokeThicknessProperty =
			DependencyProperty.Register("StrokeThickness", typeof(double), typeof(MapMouseLocationIndicator), new PropertyMetadata());

		/// <summary>
		/// Initializes the <see cref="MapMouseLocationIndicator"/> class.
		/// </summary>
		static MapMouseLocationIndicator()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MapMouseLocationIndicator), new FrameworkPropertyMetadata(typeof(MapMouseLocationIndicator)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MapMouseLocationIndicator"/> class.
		/// </summary>
		public MapMouseLocationIndicator()
		{ 
		}
	   
		/// <summary>
		/// Gets or sets the location format.
		/// </summary>
		/// <value>The location format.</value>
		public LocationFormat LocationFormat
		{
			get
			{
				return (LocationFormat)this.GetValue(LocationFormatProperty);
			}
			set
			{
				this.SetValue(LocationFormatProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the indicator label background.
		/// </summary>
		/// <value>The indicator label background.</value>
		public Brush IndicatorLabelBackground
		{
			get
			{
				return (Brush)this.GetValue(IndicatorLabelBackgroundProperty);
			}
			set
			{
				this.SetValue(IndicatorLabelBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the indicator label border brush.
		/// </summary>
		/// <value>The indicator label border brush.</value>
		public Brush IndicatorLabelBorderBrush
		{
			get
			{
				return (Brush)this.GetValue(IndicatorLabelBorderBrushProperty);
			}
			set
			{
				this.SetValue(IndicatorLabelBorderBrushProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the stroke thickness.
		/// </summary>
		/// <value>The stroke thickness.</value>
		public double StrokeThickness
		{
			get
			{
				return (double)this.GetValue(StrokeThicknessProperty);
			}
			set
			{
				this.SetValue(StrokeThicknessProperty, value);
			}
		}

		private TextBlock IndicatorTextBlock
		{
			get
			{
				return this.GetTemplateChild(IndicatorTextBlockPartName) as TextBlock;
			}
		}

		protected override void OnMapInitialize(RadMap oldMapControl, RadMap newMapControl)
		{
			if (oldMapControl != null)
			{
				// Unhook so the old map no longer holds and updates this indicator.
				oldMapControl.MouseMove -= this.MapControl_MouseMove;
			}

			if (newMapControl != null)
			{
				newMapControl.MouseMove += this.MapControl_MouseMove;

				// The template part may be missing before the template is applied; OnApplyTemplate
				// calls this method again then.
				if (this.IndicatorTextBlock != null)
				{
					// Until the pointer moves, the map centre is shown.
					this.IndicatorTextBlock.Text = this.LocationToString(newMapControl.Center);
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(System.EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(MapMouseLocationIndicator));
		}

		/// <summary>
		/// Any LocationFormat other than Geographical or Number gives an empty string.
		/// </summary>
		private string LocationToString(Location location)
		{
			string s = string.Empty;

			switch (this.LocationFormat)
			{
				case LocationFormat.Geographical:
					LocationDegrees degrees = new LocationDegrees(location);
					s = degrees.ToString();
					break;
				case LocationFormat.Number:
					s = location.ToString();
					break;
			}

			return s;
		}

		private void MapControl_MouseMove(object sender, MouseEventArgs e)
		{
			// Pointer position is taken relative to the map itself, so the coordinates stay
			// correct wherever the indicator sits.
			Location location = Location.GetCoordinates(this.MapControl, e.GetPosition(this.MapControl));
			// The part is looked up on every move; without a template the event is ignored.
			if (this.IndicatorTextBlock != null)
			{
				this.IndicatorTextBlock.Text = this.LocationToString(location);
			}
		}
	}
}
