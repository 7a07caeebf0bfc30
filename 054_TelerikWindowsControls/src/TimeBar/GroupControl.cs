using System;
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a control that displays information for a time span.
    /// </summary>
    public class GroupControl : TimeBarIntervalControlBase
    {
        static GroupControl()
        {
            // Override the metadata for the DefaultStyleKey property.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupControl), new FrameworkPropertyMetadata(typeof(GroupControl)));
        }

        #region Construction

        /// <summary>
        /// Raises the <see cref="Initialized"/> event. This method is invoked whenever 
        /// <see cref="FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> object that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The default style key is registered with StyleManager once the control is
            // initialized, in the same way GroupContainer does it.
            StyleManager.SetDefaultStyleKey(this, typeof(GroupControl));
        }
        #endregion
    }
}
