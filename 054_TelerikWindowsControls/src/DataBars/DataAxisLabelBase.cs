using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Provides base class for the horizontal and vertical data axis labels.
    /// </summary>
    /// <remarks>
    /// Internal for spi reasons.
    /// </remarks>
    public abstract class DataAxisLabelBase : Control, IDataAxisItem
    {
        /// <summary>
        /// Identifies the <see cref="LabelText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(DataAxisLabelBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty = DependencyProperty.Register("LabelStyle", typeof(Style), typeof(DataAxisLabelBase), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAxisLabelBase"/> class.
        /// </summary>
        internal DataAxisLabelBase()
        {
        }

        /// <summary>
        /// Gets or sets the label's text.
        /// </summary>
        public string LabelText
        {
            // The value is stored in the LabelText dependency property, so it can be bound or
            // styled.
            get
            {
                return (string)this.GetValue(DataAxisLabelBase.LabelTextProperty);
            }
            set
            {
                this.SetValue(DataAxisLabelBase.LabelTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the present style for each label.
        /// </summary>
        public Style LabelStyle
        {
            // The value is stored in the LabelStyle dependency property, so it can be bound or
            // styled.
            get
            {
                return (Style)this.GetValue(DataAxisLabelBase.LabelStyleProperty);
            }
            set
            {
                this.SetValue(DataAxisLabelBase.LabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the offset this instance represents from the axis origin.
        /// </summary>
        /// <remarks>
        /// Explicit interface implementation because the offset is used only internally by the
        /// layout and should not be exposed to the consumers of these classes.
        /// </remarks>
        double IDataAxisItem.Offset { get; set; }
    }
}
