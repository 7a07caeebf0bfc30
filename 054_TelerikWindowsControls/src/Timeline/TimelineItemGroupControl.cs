using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Timeline
{
	/// <summary>
	/// Represents the TimeLine's layout container control.
	/// Manages item groups coming from different sources
	/// TimelineItemGroupControl Items contain TimelineItemControls and cannot be collapsed/expandable. 
	/// </summary>
	public class TimelineItemGroupControl : ExpandableHeaderedItemsControl
	{
		/// <summary>
		/// Identifies <see cref="DataGroupsProperty"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DataGroupsProperty = DependencyPropertyExtensions.Register("DataGroups", typeof(IEnumerable<TimelineGroupData>), typeof(TimelineItemGroupControl), new PropertyMetadata());

		/// <summary>
		/// Initializes static members of the <see cref="TimelineItemGroupControl"/> class.
		/// </summary>
		static TimelineItemGroupControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineItemGroupControl), new FrameworkPropertyMetadata(typeof(TimelineItemGroupControl)));
		}
				
		/// <summary>
		///  Initializes a new instance of the TimelineItemGroupControl class.
		/// </summary>
		public TimelineItemGroupControl()
		{
		}

		/// <summary>
		/// Gets or sets the property.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<TimelineGroupData> DataGroups
		{
			get { return (IEnumerable<TimelineGroupData>)GetValue(DataGroupsProperty); }
			set { SetValue(DataGroupsProperty, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		[Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(TimelineItemGroupControl));
		}

		/// <summary>
		/// Creates AutomationPeer <see cref="TimelineItemGroupControlAutomationPeer"/>
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
            return new TimelineItemGroupControlAutomationPeer(this);
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);

			var frameworkElement = element as FrameworkElement;
			// A zero delay shows the next item's tooltip at once when moving between items.
			RadToolTipService.SetBetweenShowDelay(frameworkElement, 0);
			// The tooltip bindings resolve against each item container's data context, so the
			// items need ToolTip, ToolTipTemplate and ToolTipAvailable members.
			frameworkElement.SetBinding(RadToolTipService.ToolTipContentProperty, new Binding("ToolTip"));
			frameworkElement.SetBinding(RadToolTipService.ToolTipContentTemplateProperty, new Binding("ToolTipTemplate"));
			frameworkElement.SetBinding(RadToolTipService.IsEnabledProperty, new Binding("ToolTipAvailable"));
		}
	}
}
