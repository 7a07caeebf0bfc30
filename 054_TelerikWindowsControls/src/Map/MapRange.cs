using System.Windows;

namespace Telerik.Windows.Controls.Map
{
	/// <summary>
	/// Represents a value range used by the MapLegend control.
	/// </summary>
	public class MapRange : DependencyObject
	{
		/// <summary>
		/// Gets or sets the shape fill.
		/// </summary>
		/// <value>The shape fill.</value>
		public MapShapeFill ShapeFill
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the highlight fill.
		/// </summary>
		/// <value>The highlight fill.</value>
		public MapShapeFill HighlightFill
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the minimum value.
		/// </summary>
		/// <value>The minimum value.</value>
		public double MinValue
		{
			// Not read by the legend in any shown path, so a range may lie outside its neighbours'
			// bounds without error.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the maximum value.
		/// </summary>
		/// <value>The maximum value.</value>
		public double MaxValue
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the minimum visibility.
		/// </summary>
		/// <value>The minimum visibility.</value>
		public Visibility MinVisibility
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the maximum visibility.
		/// </summary>
		/// <value>The maximum visibility.</value>
		public Visibility MaxVisibility
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the minimum output.
		/// </summary>
		/// <value>The minimum output.</value>
		public string MinOutput
		{
			// When null or empty the legend formats MinValue with its Format and culture; any
			// other text is shown verbatim.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the maximum output.
		/// </summary>
		/// <value>The maximum output.</value>
		public string MaxOutput
		{
			// Same rule as MinOutput, applied to MaxValue.
			get;
			set;
		}
	}
}
