using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TimeBar
{
	/// <summary>
    /// Represents the base item container for the <see cref="TimeIntervalContainerBase">timeline parts</see>.
	/// </summary>
	[StyleTypedProperty(Property = "HeaderStyle", StyleTargetType = typeof(Border))]
	public abstract class TimeIntervalControlBase : Control
	{
        /// <summary>
        /// Identifies the HeaderStyle dependency property.
        /// </summary>
		public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register("HeaderStyle", typeof(Style), typeof(TimeIntervalControlBase), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the style of the header element.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the Style of the header element.")]
        public Style HeaderStyle
        {
            // Assigned to each interval control by its container from ItemHeaderStyle when the
            // control is prepared.
            get { return (Style)this.GetValue(TimeIntervalControlBase.HeaderStyleProperty); }
            set { this.SetValue(TimeIntervalControlBase.HeaderStyleProperty, value); }
        }
	}
}
