/*
 * Declares a timeline item control that differs from its base only in its default style key, set
 * through metadata and again by StyleManager during initialization.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.Timeline
{
	public class TimelineItemControl : TimelineItemControlBase
	{
		[System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(TimelineItemControl));
		}

		static TimelineItemControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineItemControl), new FrameworkPropertyMetadata(typeof(TimelineItemControl)));
		}
	}
}
