using System;
using System.Windows;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// Horizontal straight gauge; its look comes entirely from the style keyed to this type.
	/// </summary>
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadHorizontalLinearGauge : LinearGauge
	{

		static RadHorizontalLinearGauge()
		{
			// Points the WPF default style lookup at this type, so the theme's horizontal gauge
			// template is used.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadHorizontalLinearGauge), new FrameworkPropertyMetadata(typeof(RadHorizontalLinearGauge)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RadHorizontalLinearGauge"/> class.
		/// </summary>
		public RadHorizontalLinearGauge()
		{			
		}
				
		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to <see langword="true"/> internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Sets the default style key again through StyleManager after initialization so that
			// theming applies to this type.
			StyleManager.SetDefaultStyleKey(this, typeof(RadHorizontalLinearGauge));
		}
	}
}
