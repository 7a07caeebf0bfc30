/*
 * Declares a timeline item control that differs from its base only in its default style key, which
 * is set through metadata in the static constructor and again by StyleManager on initialization.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.Timeline
{
	public class TimelineInstantItemControl : TimelineItemControlBase
	{
		[System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(TimelineInstantItemControl));
		}

		static TimelineInstantItemControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineInstantItemControl), new FrameworkPropertyMetadata(typeof(TimelineInstantItemControl)));
		}
	}
}
