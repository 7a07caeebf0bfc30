using System;
using System.Windows;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// Quarter gauge showing the north-east quarter of the dial, styled by the template keyed to
	/// this type.
	/// </summary>
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadQuadrantNEGauge : QuadrantGauge
	{
		static RadQuadrantNEGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadQuadrantNEGauge), new FrameworkPropertyMetadata(typeof(RadQuadrantNEGauge)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RadQuadrantNEGauge"/> class.
		/// </summary>
		public RadQuadrantNEGauge()
		{			
		}
		
		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to <see langword="true"/> internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Sets the default style key through StyleManager after initialization so that theming
			// applies to this type.
			StyleManager.SetDefaultStyleKey(this, typeof(RadQuadrantNEGauge));
		}

	}

	/// <summary>
	/// Quarter gauge showing the north-west quarter of the dial, styled by the template keyed to
	/// this type.
	/// </summary>
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadQuadrantNWGauge : QuadrantGauge
	{
		static RadQuadrantNWGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadQuadrantNWGauge), new FrameworkPropertyMetadata(typeof(RadQuadrantNWGauge)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RadQuadrantNWGauge"/> class.
		/// </summary>
		public RadQuadrantNWGauge()
		{			
		}	
		
		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to <see langword="true"/> internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Sets the default style key through StyleManager after initialization so that theming
			// applies to this type.
			StyleManager.SetDefaultStyleKey(this, typeof(RadQuadrantNWGauge));
		}

	}

	/// <summary>
	/// Quarter gauge showing the south-east quarter of the dial, styled by the template keyed to
	/// this type.
	/// </summary>
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadQuadrantSEGauge : QuadrantGauge
	{
		static RadQuadrantSEGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadQuadrantSEGauge), new FrameworkPropertyMetadata(typeof(RadQuadrantSEGauge)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RadQuadrantSEGauge"/> class.
		/// </summary>
		public RadQuadrantSEGauge()
		{			
		}
		
		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to <see langword="true"/> internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Sets the default style key through StyleManager after initialization so that theming
			// applies to this type.
			StyleManager.SetDefaultStyleKey(this, typeof(RadQuadrantSEGauge));
		}

	}

	/// <summary>
	/// Quarter gauge showing the south-west quarter of the dial, styled by the template keyed to
	/// this type.
	/// </summary>
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadQuadrantSWGauge : QuadrantGauge
	{
		static RadQuadrantSWGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadQuadrantSWGauge), new FrameworkPropertyMetadata(typeof(RadQuadrantSWGauge)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RadQuadrantSWGauge"/> class.
		/// </summary>
		public RadQuadrantSWGauge()
		{			
		}
		
		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to <see langword="true"/> internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Sets the default style key through StyleManager after initialization so that theming
			// applies to this type.
			StyleManager.SetDefaultStyleKey(this, typeof(RadQuadrantSWGauge));
		}

	}
}
