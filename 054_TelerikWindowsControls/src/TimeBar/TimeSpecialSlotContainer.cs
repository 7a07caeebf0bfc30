using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Holds the special slots that are visualized within <see cref="RadTimeBar"/>.
    /// </summary>
    public class TimeSpecialSlotContainer : ItemsControl
    {
        static TimeSpecialSlotContainer()
        {
            // The default style key is set both in WPF metadata and through StyleManager in
            // OnInitialized, so the theme style can be found either way.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpecialSlotContainer), new FrameworkPropertyMetadata(typeof(TimeSpecialSlotContainer)));
        }

        /// <summary>
        /// Raises the Initialized event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(TimeSpecialSlotContainer));
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to associate with the <see cref="TimeSpecialSlotContainer"/> subclass.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> that is associated with the <see cref="TimeSpecialSlotContainer"/> subclass.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new TimeSpecialSlotContainerAutomationPeer(this);
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>
        /// The element that is used to display the given item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each item gets a TimeSpecialSlotControl as its container.
            return new TimeSpecialSlotControl();
        }
    }
}
