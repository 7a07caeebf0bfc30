/*
 * Four semicircle gauges that differ in their default style key and in the cell size they derive
 * from OriginalSize. East and West use a tall cell half as wide as it is high. North and South use
 * a wide cell half as high as it is wide. Each type overrides the DefaultStyleKey metadata in its
 * static constructor and sets StyleManager's default style key in OnInitialized, after base
 * initialization.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls.Gauge;

namespace Telerik.Windows.Controls
{
	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadSemicircleEastGauge : SemicircleGauge
	{
		static RadSemicircleEastGauge()
		{
			// Ties implicit style lookup to this exact type rather than to the base gauge.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadSemicircleEastGauge), new FrameworkPropertyMetadata(typeof(RadSemicircleEastGauge)));
		}

		#region Constructors

		public RadSemicircleEastGauge()
		{
			
		}

		#endregion Constructors

		#region Protected Methods

		/// <summary>
		/// Calculates protected area for drawing.
		/// </summary>
		protected override Size CalculateCellSize()
		{
			// The base result is discarded; the returned size comes from OriginalSize.
			base.CalculateCellSize();
			Size originalSize = this.OriginalSize;
			if (!originalSize.IsEmpty)
			{
				// Fits a height-to-width ratio of 2:1. For example, OriginalSize 300×400 gives
				// min(400, 600) = 400, so the result is 200×400. Size.Empty passes through
				// unchanged.
				double minSize = Math.Min(originalSize.Height, originalSize.Width * 2);
				originalSize = new Size(minSize / 2, minSize);
			}
			return originalSize;
		}

		/// <summary>
		/// Applies the default style key when the gauge is initialized.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Runs after base initialization so this type's key is the one that stays set.
			StyleManager.SetDefaultStyleKey(this, typeof(RadSemicircleEastGauge));
		}

		#endregion Protected Methods
	}

	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadSemicircleNorthGauge : SemicircleGauge
	{
		static RadSemicircleNorthGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadSemicircleNorthGauge), new FrameworkPropertyMetadata(typeof(RadSemicircleNorthGauge)));
		}

		#region Constructors

		public RadSemicircleNorthGauge()
		{
			
		}

		#endregion Constructors

		#region Protected Methods

		/// <summary>
		/// Calculates protected area for drawing.
		/// </summary>
		protected override Size CalculateCellSize()
		{
			// The base result is discarded here as well.
			base.CalculateCellSize();
			Size originalSize = this.OriginalSize;
			if (!originalSize.IsEmpty)
			{
				// Fits a width-to-height ratio of 2:1. For example, OriginalSize 500×200 gives
				// min(400, 500) = 400, so the result is 400×200.
				double minSize = Math.Min(originalSize.Height * 2, originalSize.Width);
				originalSize = new Size(minSize, minSize / 2);
			}
			return originalSize;
		}

		/// <summary>
		/// Applies the default style key when the gauge is initialized.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(RadSemicircleNorthGauge));
		}
		#endregion Protected Methods
	}

	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadSemicircleSouthGauge : SemicircleGauge
	{
		static RadSemicircleSouthGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadSemicircleSouthGauge), new FrameworkPropertyMetadata(typeof(RadSemicircleSouthGauge)));
		}

		#region Constructors

		public RadSemicircleSouthGauge()
		{
			
		}

		#endregion Constructors

		#region Protected Methods
		

		/// <summary>
		/// Calculates protected area for drawing.
		/// </summary>
		protected override Size CalculateCellSize()
		{
			base.CalculateCellSize();
			Size originalSize = this.OriginalSize;
			if (!originalSize.IsEmpty)
			{
				// Same calculation as the North gauge: a wide cell twice as wide as it is high.
				double minSize = Math.Min(originalSize.Height * 2, originalSize.Width);
				originalSize = new Size(minSize, minSize / 2);
			}
			return originalSize;
		}

		/// <summary>
		/// Applies the default style key when the gauge is initialized.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(RadSemicircleSouthGauge));
		}

		#endregion Protected Methods
	}

	[TelerikToolboxCategoryAttribute("Visualization")]
	public class RadSemicircleWestGauge : SemicircleGauge
	{
		static RadSemicircleWestGauge()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadSemicircleWestGauge), new FrameworkPropertyMetadata(typeof(RadSemicircleWestGauge)));
		}

		#region Constructors

		public RadSemicircleWestGauge()
		{
			
		}

		#endregion Constructors

		#region Protected Methods

		/// <summary>
		/// Calculates protected area for drawing.
		/// </summary>
		protected override Size CalculateCellSize()
		{
			base.CalculateCellSize();
			Size originalSize = this.OriginalSize;
			if (!originalSize.IsEmpty)
			{
				// Same calculation as the East gauge: a tall cell twice as high as it is wide.
				double minSize = Math.Min(originalSize.Height, originalSize.Width * 2);
				originalSize = new Size(minSize / 2, minSize);
			}
			return originalSize;
		}

		/// <summary>
		/// Applies the default style key when the gauge is initialized.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(RadSemicircleWestGauge));
		}
		#endregion
	}
}
