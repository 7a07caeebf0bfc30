/*
 * Concrete vertical linear gauge that only ties style lookup to its own type. It overrides the
 * DefaultStyleKey metadata in its static constructor and sets StyleManager's default style key
 * once initialized.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Controls
{
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadVerticalLinearGauge : LinearGauge
	{
		static RadVerticalLinearGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadVerticalLinearGauge), new FrameworkPropertyMetadata(typeof(RadVerticalLinearGauge)));
		}

		#region Constructors

		public RadVerticalLinearGauge()
		{
			
		}

		#endregion Constructors

		#region Protected Methods

		/// <summary>
		/// Applies the default style key when the gauge is initialized.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			// Base initialization runs first, and the StyleManager key is set afterwards.
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(RadVerticalLinearGauge));
		}

		#endregion Protected Methods
	}
}
