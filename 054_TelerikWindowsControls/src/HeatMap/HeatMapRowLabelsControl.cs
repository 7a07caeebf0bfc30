using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;
using System.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a collection of <see cref="HeatMapRowLabel"/> instances.
    /// </summary>
    public sealed class HeatMapRowLabelsControl : HeatMapLabelsControlBase<HeatMapRowLabel, HeatMapRowLabelsPanel>
    {
        /// <summary>
        /// Provides access to the <see cref="Position"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(HeatMapRowLabelsPanelPosition), typeof(HeatMapRowLabelsControl), new PropertyMetadata(HeatMapRowLabelsPanelPosition.Left, PositionPropertyChanged));

        /// <summary>
        /// Provides access to the <see cref="RowsCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowsCountProperty =
            DependencyProperty.Register("RowsCount", typeof(int), typeof(HeatMapRowLabelsControl), new PropertyMetadata(RowsCountPropertyChanged));

        private const string PositionPropertyName = "Position";

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapRowLabelsControl"/> class.
        /// </summary>
        public HeatMapRowLabelsControl()
        {
            // The binding and PositionPropertyChanged both write the panel's Position, and they
            // set the same value.
            this.HostPanel.SetBinding(HeatMapRowLabelsPanel.PositionProperty, new Binding(PositionPropertyName) { Source = this });
        }

        /// <summary>
        /// Gets or sets a position of the row labels.
        /// </summary>
        public HeatMapRowLabelsPanelPosition Position
        {
            get
            {
                return (HeatMapRowLabelsPanelPosition)this.GetValue(PositionProperty);
            }
            set
            {
                this.SetValue(PositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of rows in the heat map.
        /// </summary>
        public int RowsCount
        {
            get { return (int)this.GetValue(HeatMapRowLabelsControl.RowsCountProperty); }
            set { this.SetValue(HeatMapRowLabelsControl.RowsCountProperty, value); }
        }

        /// <summary>
        /// This method is invoked whenever the items of this control have been modified.
        /// </summary>
        protected override void OnItemsChanged()
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
                HeatMapRowLabel child = (HeatMapRowLabel)this.Children[i];
                // Each child's DataContext is expected to be a HeatMapLabelInfo; any other type
                // makes the cast throw. Row labels have no rotation angle to copy.
                var headerContext = (HeatMapLabelInfo)child.DataContext;
                if (child != null)
                {
                    child.LabelText = headerContext.LabelText;
                    child.Index = headerContext.Index;

                    child.SetBinding(HeatMapRowLabel.LabelStyleProperty, new Binding(LabelStylePropertyName) { Source = this });
                    child.SetBinding(FrameworkElement.HorizontalAlignmentProperty, new Binding(LabelHorizontalAlignmentPropertyName) { Source = this });
                    child.SetBinding(FrameworkElement.VerticalAlignmentProperty, new Binding(LabelVerticalAlignmentPropertyName) { Source = this });
                    child.SetBinding(HeatMapRowLabel.HoveredLabelStyleProperty, new Binding(HoveredLabelStylePropertyName) { Source = this });
                    child.SetBinding(HeatMapRowLabel.IsHoveredProperty, new Binding(HeatMapLabelInfo.IsHoveredPropertyName) { Source = headerContext });
                }
            }
        }

        /// <summary>
        /// Creates the automation peer of this instance
        /// </summary>
        /// <returns>The automation peer that corresponds to this instance</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new HeatMapRowLabelsControlAutomationPeer(this);
        }

        private static void PositionPropertyChanged(object target, DependencyPropertyChangedEventArgs eventArgs)
        {
            (target as HeatMapRowLabelsControl).HostPanel.Position = (HeatMapRowLabelsPanelPosition)eventArgs.NewValue;
        }

        /// <summary>
        /// RowsCount is registered without a default value, so this runs only on an explicit change
        /// and the panel keeps its own count until then.
        /// </summary>
        private static void RowsCountPropertyChanged(object target, DependencyPropertyChangedEventArgs eventArgs)
        {
            (target as HeatMapRowLabelsControl).HostPanel.RowsCount = (int)eventArgs.NewValue;
        }
    }
}
