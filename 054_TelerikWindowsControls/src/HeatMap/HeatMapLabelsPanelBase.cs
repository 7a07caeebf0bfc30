namespace Telerik.Windows.Controls.HeatMap
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents a panel which is made to host column and row labels of <see cref="RadHeatMap"/> control.
    /// </summary>
    public abstract class HeatMapLabelsPanelBase : Panel
    {
        /// <summary>
        /// The identifier for the <see cref="ClipLabelsToBounds"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty ClipLabelsToBoundsProperty =
            DependencyProperty.Register("ClipLabelsToBounds", typeof(bool), typeof(HeatMapLabelsPanelBase), new PropertyMetadata(true, ClipLabelsToBoundsPropertyChanged));

        /// <summary>
        /// The identifier for the <see cref="CellBorderThickness"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty CellBorderThicknessProperty =
            DependencyProperty.Register("CellBorderThickness", typeof(int), typeof(HeatMapLabelsPanelBase), new PropertyMetadata(0, CellBorderThicknessPropertyChanged));

        /// <summary>
        /// Width in pixels of the grid cell borders. It is used to shift label edges so they line
        /// up with the cell borders of the colour grid.
        /// </summary>
        internal int CellBorderThickness
        {
            get { return (int)this.GetValue(CellBorderThicknessProperty); }
            set { this.SetValue(CellBorderThicknessProperty, value); }
        }

        /// <summary>
        /// When true, a label is measured and arranged within its own cell span; when false, it may
        /// extend past it.
        /// </summary>
        internal bool ClipLabelsToBounds
        {
            get { return (bool)this.GetValue(ClipLabelsToBoundsProperty); }
            set { this.SetValue(ClipLabelsToBoundsProperty, value); }
        }

        private static void ClipLabelsToBoundsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapLabelsPanelBase instance = (HeatMapLabelsPanelBase)sender;

            // Clipping changes the width offered to each label during measure, so a new measure
            // pass is needed, not only an arrange.
            instance.InvalidateMeasure();
        }

        private static void CellBorderThicknessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapLabelsPanelBase instance = (HeatMapLabelsPanelBase)sender;

            // The label edges depend on the border thickness, so every label must be measured
            // again.
            instance.InvalidateMeasure();
        }
    }
}
