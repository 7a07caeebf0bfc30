using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// This class defines all common members of the data axis labels.
    /// </summary>
    public abstract class DataAxisLabelsControlBase<TAxisLabel, TPanel> : FastItemsControl<TAxisLabel, TPanel>
        where TAxisLabel : DataAxisLabelBase, new()
        where TPanel : Panel, new()
    {
        /// <summary>
        /// Also used as the binding path, so it must match the registered property name.
        /// </summary>
        private const string LabelStylePropertyName = "LabelStyle";

        internal DataAxisLabelsControlBase()
        {
        }

        /// <summary>
        /// Indentifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register(LabelStylePropertyName, typeof(Style), typeof(DataAxisLabelsControlBase<TAxisLabel, TPanel>), new PropertyMetadata());

        /// <summary>
        /// Gets or sets a <see cref="Controls.Style"/> that will be applied on each label item.
        /// </summary>
        public Style LabelStyle
        {
            get
            {
                return (Style)this.GetValue(LabelStyleProperty);
            }

            set
            {
                this.SetValue(LabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Called when the items have changed.
        /// </summary>
        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            // Every child is refreshed on each change, so the cost grows with the label count.
            for (int i = 0; i < this.Children.Count; i++)
            {
                var label = this.Children[i] as DataAxisLabelBase;
                // The cast runs before the null check below, so every child's DataContext must be
                // a DataAxisLabelInfo.
                var labelInfo = (DataAxisLabelInfo)label.DataContext;
                if (label != null)
                {
                    ((IDataAxisItem)label).Offset = labelInfo.Offset;
                    label.LabelText = labelInfo.LabelText;
                    // The binding ties each label's style to this control, so a later LabelStyle
                    // change reaches existing labels.
                    label.SetBinding(DataAxisLabelBase.LabelStyleProperty, new Binding(LabelStylePropertyName) { Source = this });
                }
            }
        }
    }
}
