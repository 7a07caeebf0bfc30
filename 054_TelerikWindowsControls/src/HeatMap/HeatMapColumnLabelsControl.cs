using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;
using System.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a collection of <see cref="HeatMapColumnLabel"/> instances.
    /// </summary>
    public class HeatMapColumnLabelsControl : HeatMapLabelsControlBase<HeatMapColumnLabel, HeatMapColumnLabelsPanel>
    {
        /// <summary>
        /// Provides access to the <see cref="Position"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(HeatMapColumnLabelsPanelPosition), typeof(HeatMapColumnLabelsControl), new PropertyMetadata(HeatMapColumnLabelsPanelPosition.Top));

        /// <summary>
        /// Provides access to the <see cref="ColumnsCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnsCountProperty =
            DependencyProperty.Register("ColumnsCount", typeof(int), typeof(HeatMapColumnLabelsControl), new PropertyMetadata(ColumnsCountPropertyChanged));

        /// <summary>
        /// Provides access to the <see cref="LabelRotationAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelRotationAngleProperty =
            DependencyProperty.Register("LabelRotationAngle", typeof(double), typeof(HeatMapColumnLabelsControl), new PropertyMetadata((double)0, RotationAnglePropertyChanged));

        private const string PositionPropertyName = "Position";

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapColumnLabelsControl"/> class.
        /// </summary>
        public HeatMapColumnLabelsControl()
        {
            // Position reaches the host panel only through this binding, since PositionProperty
            // has no change callback.
            this.HostPanel.SetBinding(HeatMapColumnLabelsPanel.PositionProperty, new Binding(PositionPropertyName) {Source = this});
        }

        /// <summary>
        /// Gets or sets a position of the column labels.
        /// </summary>
        public HeatMapColumnLabelsPanelPosition Position
        {
            get
            {
                return (HeatMapColumnLabelsPanelPosition)this.GetValue(PositionProperty);
            }
            set
            {
                this.SetValue(PositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of columns in the heat map.
        /// </summary>
        public int ColumnsCount
        {
            get { return (int)this.GetValue(HeatMapColumnLabelsControl.ColumnsCountProperty); }
            set { this.SetValue(HeatMapColumnLabelsControl.ColumnsCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the label rotation angle.
        /// </summary>
        /// <value>The label rotation angle.</value>
        public double LabelRotationAngle
        {
            get
            {
                return (double)this.GetValue(HeatMapColumnLabelsControl.LabelRotationAngleProperty);
            }
            set
            {
                this.SetValue(HeatMapColumnLabelsControl.LabelRotationAngleProperty, value);
            }
        }

        /// <summary>
        /// This method is invoked whenever the items of this control have been modified.
        /// </summary>
        protected override void OnItemsChanged()
        {
            // Each child's DataContext is expected to be a HeatMapLabelInfo; any other type makes
            // the cast throw.
            for (int i = 0; i < this.Children.Count; i++)
            {
                HeatMapColumnLabel child = (HeatMapColumnLabel)this.Children[i];
                var headerContext = (HeatMapLabelInfo)child.DataContext;
                // The null check comes after DataContext has been read, so it does not guard that
                // read.
                if (child != null)
                {
                    child.LabelText = headerContext.LabelText;
                    child.Index = headerContext.Index;

                    // Bindings are set again each time items change; SetBinding replaces any
                    // earlier binding on the same property.
                    child.SetBinding(HeatMapColumnLabel.LabelStyleProperty, new Binding(LabelStylePropertyName) { Source = this });
                    child.SetBinding(FrameworkElement.HorizontalAlignmentProperty, new Binding(LabelHorizontalAlignmentPropertyName) { Source = this });
                    child.SetBinding(FrameworkElement.VerticalAlignmentProperty, new Binding(LabelVerticalAlignmentPropertyName) { Source = this });
                    child.SetBinding(HeatMapColumnLabel.HoveredLabelStyleProperty, new Binding(HoveredLabelStylePropertyName) { Source = this });
                    // Hover is driven from the info object, so setting HeatMapLabelInfo.IsHovered
                    // updates the label's applied style through the label's change callback.
                    child.SetBinding(HeatMapColumnLabel.IsHoveredProperty, new Binding(HeatMapLabelInfo.IsHoveredPropertyName) { Source = headerContext });

                    // A plain value copy, not a binding; UpdateRotationAngle keeps existing
                    // children in step when the angle changes later.
                    child.LabelRotationAngle = this.LabelRotationAngle;
                }
            }
        }

        /// <summary>
        /// Creates the automation peer of this instance
        /// </summary>
        /// <returns>The automation peer that corresponds to this instance</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new HeatMapColumnLabelsControlAutomationPeer(this);
        }

        private static void RotationAnglePropertyChanged(object target, DependencyPropertyChangedEventArgs eventArgs)    
        {
            (target as HeatMapColumnLabelsControl).UpdateRotationAngle();
        }

        /// <summary>
        /// ColumnsCount is registered without a default value, so this runs only on an explicit
        /// change and the panel keeps its own count until then.
        /// </summary>
        private static void ColumnsCountPropertyChanged(object target, DependencyPropertyChangedEventArgs eventArgs)
        {
            (target as HeatMapColumnLabelsControl).HostPanel.ColumnsCount = (int)eventArgs.NewValue;
        }

        /// <summary>
        /// Only the labels that exist now are updated; labels created later get the angle in
        /// OnItemsChanged.
        /// </summary>
        private void UpdateRotationAngle()
        {
            foreach (HeatMapColumnLabel child in this.Children)
            {
                child.LabelRotationAngle = this.LabelRotationAngle;
            }
        }
    }
}
