namespace Telerik.Windows.Controls.Sparklines
{
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents an element containing chart items for the <see cref="RadSparkline"/> column chart.
    /// </summary>
    public class ColumnsContainer : IndicatorsContainerBase<Column, ColumnsPanel>
    {
        /// <summary>
        /// Identifies the <see cref="ColumnLayoutMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnLayoutModeProperty 
            = DependencyProperty.Register("ColumnLayoutMode", typeof(ColumnLayoutMode), typeof(ColumnsContainer), new PropertyMetadata());

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnsContainer"/> class.
        /// </summary>
        public ColumnsContainer()
            : base()
        {
            // Forwards this container's layout mode to the host panel, so a setting made on the
            // container reaches the arrangement logic.
            Binding layoutModeBinding = new Binding("ColumnLayoutMode");
            layoutModeBinding.Source = this;

            this.HostPanel.SetBinding(ColumnsPanel.ColumnLayoutModeProperty, layoutModeBinding);
        }

        /// <summary>
        /// Gets or sets the ColumnLayoutMode
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the ColumnLayoutMode")]
        public ColumnLayoutMode ColumnLayoutMode
        {
            get
            {
                return (ColumnLayoutMode)this.GetValue(ColumnLayoutModeProperty);
            }

            set
            {
                this.SetValue(ColumnLayoutModeProperty, value);
            }
        }

        internal ColumnsPanel ColumnsPanel
        {
            get
            {
                return this.HostPanel;
            }
        }
    }
}
