using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a class inherited by <see cref="HeatMapRowLabelsControl"/>, <see cref="HeatMapColumnLabelsControl"/>.
    /// </summary>
    /// <typeparam name="TLabel">The type of the label.</typeparam>
    /// <typeparam name="TPanel">The type of the panel.</typeparam>
    public class HeatMapLabelsControlBase<TLabel, TPanel> : FastItemsControl<TLabel, TPanel>
        where TLabel : HeatMapLabel, new()
        where TPanel : HeatMapLabelsPanelBase, new()
    {
        /// <summary>
        /// Provides access to the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(HeatMapLabelsControlBase<TLabel, TPanel>), new PropertyMetadata(null));

        /// <summary>
        /// Provides access to the <see cref="HoveredLabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredLabelStyleProperty =
            DependencyProperty.Register("HoveredLabelStyle", typeof(Style), typeof(HeatMapLabelsControlBase<TLabel, TPanel>), new PropertyMetadata(null));

        /// <summary>
        /// Provides access to the <see cref="LabelHorizontalAlignment"/> dependency property of the label.
        /// </summary>
        public static readonly DependencyProperty LabelHorizontalAlignmentProperty =
            DependencyProperty.Register("LabelHorizontalAlignment", typeof(System.Windows.HorizontalAlignment), typeof(HeatMapLabelsControlBase<TLabel, TPanel>), new PropertyMetadata(System.Windows.HorizontalAlignment.Stretch, LabelHorizontalAlignmentPropertyChanged));

        /// <summary>
        /// Provides access to the <see cref="LabelVerticalAlignment"/> dependency property of the label.
        /// </summary>
        public static readonly DependencyProperty LabelVerticalAlignmentProperty =
            DependencyProperty.Register("LabelVerticalAlignment", typeof(System.Windows.VerticalAlignment), typeof(HeatMapLabelsControlBase<TLabel, TPanel>), new PropertyMetadata(System.Windows.VerticalAlignment.Stretch, LabelVerticalAlignmentPropertyChanged));

        /// <summary>
        /// Provides access to the <see cref="LabelClipToBounds"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelClipToBoundsProperty =
            DependencyProperty.Register("LabelClipToBounds", typeof(bool), typeof(HeatMapLabelsControlBase<TLabel, TPanel>), new PropertyMetadata(true));

        /// <summary>
        /// Provides access to the <see cref="CellBorderThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBorderThicknessProperty =
            DependencyProperty.Register("CellBorderThickness", typeof(int), typeof(HeatMapLabelsControlBase<TLabel, TPanel>), new PropertyMetadata(0));

        /// <summary>
        /// These names go into bindings with this control as the source, so each must match the
        /// name used to register its property above.
        /// </summary>
        internal const string LabelStylePropertyName = "LabelStyle";
        internal const string HoveredLabelStylePropertyName = "HoveredLabelStyle";
        internal const string LabelHorizontalAlignmentPropertyName = "LabelHorizontalAlignment";
        internal const string LabelVerticalAlignmentPropertyName = "LabelVerticalAlignment";
        internal const string LabelClipToBoundsPropertyName = "LabelClipToBounds";
        internal const string CellBorderThicknessPropertyName = "CellBorderThickness";

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapLabelsControlBase&lt;TLabel, TPanel&gt;"/> class.
        /// </summary>
        public HeatMapLabelsControlBase()
        {
            // Both bindings are made once against the host panel, so later changes to
            // LabelClipToBounds and CellBorderThickness reach the panel without a change callback.
            this.HostPanel.SetBinding(HeatMapLabelsPanelBase.ClipLabelsToBoundsProperty, new System.Windows.Data.Binding(LabelClipToBoundsPropertyName) { Source = this });
            this.HostPanel.SetBinding(HeatMapLabelsPanelBase.CellBorderThicknessProperty, new System.Windows.Data.Binding(CellBorderThicknessPropertyName) { Source = this });
        }

        /// <summary>
        /// Gets or sets the label style.
        /// </summary>
        /// <value>The label style.</value>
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
        /// Gets or sets the hovered label style.
        /// </summary>
        /// <value>The hovered label style.</value>
        public Style HoveredLabelStyle
        {
            get
            {
                return (Style)this.GetValue(HoveredLabelStyleProperty);
            }
            set
            {
                this.SetValue(HoveredLabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment for all the labels in this control.
        /// </summary>
        public HorizontalAlignment LabelHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)this.GetValue(LabelHorizontalAlignmentProperty);
            }
            set
            {
                this.SetValue(LabelHorizontalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment for all the labels in this control.
        /// </summary>
        public VerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)this.GetValue(LabelVerticalAlignmentProperty);
            }
            set
            {
                this.SetValue(LabelVerticalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether the content of the <see cref="HeatMapRowLabel"/> and <see cref="HeatMapColumnLabel"/> will be clipped to their bounds.
        /// </summary>
        public bool LabelClipToBounds
        {
            get
            {
                return (bool)this.GetValue(LabelClipToBoundsProperty);
            }
            set
            {
                this.SetValue(LabelClipToBoundsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the heat map cell borders.
        /// </summary>
        public int CellBorderThickness
        {
            get
            {
                return (int)this.GetValue(CellBorderThicknessProperty);
            }
            set
            {
                this.SetValue(CellBorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Alignment is bound on each label, but the panel measure is invalidated too so it lays
        /// the labels out again with the new alignment.
        /// </summary>
        private static void LabelHorizontalAlignmentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapLabelsControlBase<TLabel, TPanel> control = (HeatMapLabelsControlBase<TLabel, TPanel>)sender;
            control.HostPanel.InvalidateMeasure();
        }

        /// <summary>
        /// Same as the horizontal case, for vertical alignment.
        /// </summary>
        private static void LabelVerticalAlignmentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapLabelsControlBase<TLabel, TPanel> control = (HeatMapLabelsControlBase<TLabel, TPanel>)sender;
            control.HostPanel.InvalidateMeasure();
        }
    }
}
