using System.Windows;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Describes a column header or a row header associated with a HeatMap.
    /// </summary>
    public sealed class HeatMapLabelInfo : DependencyObject
    {
        internal const string IsHoveredPropertyName = "IsHovered";

        /// <summary>
        /// A dependency property, so labels can bind to it and see hover changes; the bindings in
        /// the labels controls use IsHoveredPropertyName, which must stay equal to the registered
        /// name.
        /// </summary>
        internal static readonly DependencyProperty IsHoveredProperty =
           DependencyProperty.Register(IsHoveredPropertyName, typeof(bool), typeof(HeatMapLabelInfo), new PropertyMetadata(false));

        /// <summary>
        /// Copied onto the label's Index when the labels controls rebuild their children.
        /// </summary>
        internal int Index;

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        /// <value>The label text.</value>
        public string LabelText { get; set; }

        internal bool IsHovered
        {
            get { return (bool)this.GetValue(IsHoveredProperty); }
            set { this.SetValue(IsHoveredProperty, value); }
        }
    }
}
