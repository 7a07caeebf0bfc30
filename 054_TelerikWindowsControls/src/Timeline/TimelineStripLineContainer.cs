using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Timeline
{
	/// <summary>
	/// Represents a list of <see cref="TimelineStripLineControl"/> objects.
	/// </summary>
	public class TimelineStripLineContainer : ItemsControl
	{
		static TimelineStripLineContainer()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineStripLineContainer), new FrameworkPropertyMetadata(typeof(TimelineStripLineContainer)));
		}

		/// <summary>
		/// Creates or identifies the element that is used to display the given item.
		/// </summary>
		/// <returns>The element that is used to display the given item.</returns>
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new TimelineStripLineControl();
		}

		/// <summary>
		/// Prepares the specified element to display the specified item.
		/// </summary>
		/// <param name="element">Element used to display the specified item.</param>
		/// <param name="item">Specified item.</param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);

			bool isNormal = true;
			// A single item always gets the normal style; otherwise even indexes are normal and
			// odd are alternate, giving the striped background.
			if (this.Items.Count > 1)
			{
				// IndexOf finds the first equal item, so duplicate items share the first one's
				// parity.
				isNormal = this.Items.IndexOf(item) % 2 == 0;
			}

			var slControl = element as TimelineStripLineControl;
			if (isNormal && slControl != null)
			{
				// The chosen style is only copied into ElementStyle at preparation time; changing
				// NormalStyle or AlternateStyle later does not update prepared containers.
				slControl.ElementStyle = slControl.NormalStyle;
			}
			else if (slControl != null)
			{
				slControl.ElementStyle = slControl.AlternateStyle;
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Sets the theme-aware default style key after base initialization so the shared theme
			// resources can resolve this control's template.
			StyleManager.SetDefaultStyleKey(this, typeof(TimelineStripLineContainer));
		}

		/// <summary>
		/// Creates AutomationPeer (<see cref="System.Windows.Automation.Peers.UIElementAutomationPeer"/>)
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TimelineStripLineContainerAutomationPeer(this);
		}
	}
}
