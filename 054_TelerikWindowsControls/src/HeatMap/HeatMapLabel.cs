using System;
using Telerik.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a base class shared between HeatMapColumnLabel, HeatMapRowLabel.
    /// </summary>
    public abstract class HeatMapLabel : Control
    {
        /// <summary>
        /// Provides access to the <see cref="LabelText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(HeatMapLabel), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Provides access to the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(HeatMapLabel), new PropertyMetadata(null, LabelStylePropertyChanged));

        /// <summary>
        /// Provides access to the <see cref="AppliedLabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedLabelStyleProperty;

        /// <summary>
        /// Provides access to the <see cref="HoveredLabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredLabelStyleProperty =
            DependencyProperty.Register("HoveredLabelStyle", typeof(Style), typeof(HeatMapLabel), new PropertyMetadata(null, HoveredLabelStylePropertyChanged));

        /// <summary>
        /// Provides access to the <see cref="IsHovered"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHoveredProperty =
            DependencyProperty.Register("IsHovered", typeof(bool), typeof(HeatMapLabel), new PropertyMetadata(false, IsHoveredPropertyChanged));

        /// <summary>
        /// The key is private, so only UpdateAppliedLabelStyle can write AppliedLabelStyle; outside
        /// code can only read it.
        /// </summary>
        private static readonly DependencyPropertyKey AppliedLabelStylePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("AppliedLabelStyle", typeof(Style), typeof(HeatMapLabel), new PropertyMetadata());

        /// <summary>
        /// Set from HeatMapLabelInfo.Index by the labels controls when items change.
        /// </summary>
        internal int Index;

        /// <summary>
        /// Read-only dependency properties expose their public identifier through the key, so it is
        /// assigned here after the key field has been initialized.
        /// </summary>
        static HeatMapLabel()
        {
            HeatMapLabel.AppliedLabelStyleProperty = HeatMapLabel.AppliedLabelStylePropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        /// <value>The label text.</value>
        public string LabelText
        {
            get
            {
                return (string)this.GetValue(HeatMapLabel.LabelTextProperty);
            }
            set
            {
                this.SetValue(HeatMapLabel.LabelTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the label style.
        /// </summary>
        /// <value>The label style.</value>
        public Style LabelStyle
        {
            get
            {
                return (Style)this.GetValue(HeatMapLabel.LabelStyleProperty);
            }
            set
            {
                this.SetValue(HeatMapLabel.LabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets the applied label style.
        /// </summary>
        /// <value>The applied label style.</value>
        public Style AppliedLabelStyle
        {
            get
            {
                return (Style)this.GetValue(HeatMapLabel.AppliedLabelStyleProperty);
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
                return (Style)this.GetValue(HeatMapLabel.HoveredLabelStyleProperty);
            }
            set
            {
                this.SetValue(HeatMapLabel.HoveredLabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hovered.
        /// </summary>
        /// <value><c>true</c> if this instance is hovered; otherwise, <c>false</c>.</value>
        public bool IsHovered
        {
            get
            {
                return (bool)this.GetValue(HeatMapLabel.IsHoveredProperty);
            }
            set
            {
                this.SetValue(HeatMapLabel.IsHoveredProperty, value);
            }
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to call the appropriate set of methods.
        /// </summary>
        /// <returns>
        /// The <see cref="T:Telerik.Windows.Automation.Peers.HeatMapLabelAutomationPeer"/> which contains the logic for this specific HeatMapLabel type.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new HeatMapLabelAutomationPeer(this);
        }

        /// <summary>
        /// All three change callbacks recompute the applied style, so the hover state and both
        /// styles can change in any order.
        /// </summary>
        private static void HoveredLabelStylePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapLabel label = (HeatMapLabel)sender;
            label.UpdateAppliedLabelStyle();
        }

        private static void LabelStylePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapLabel label = (HeatMapLabel)sender;
            label.UpdateAppliedLabelStyle();
        }

        private static void IsHoveredPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapLabel label = (HeatMapLabel)sender;
            label.UpdateAppliedLabelStyle();
        }

        /// <summary>
        /// While hovered with no HoveredLabelStyle, the applied style is left as it was and is not
        /// reset to LabelStyle. On the first hover this keeps the normal style.
        /// </summary>
        private void UpdateAppliedLabelStyle()
        {
            if (this.IsHovered)
            {
                if (this.HoveredLabelStyle != null)
                {
                    this.SetValue(HeatMapLabel.AppliedLabelStylePropertyKey, this.HoveredLabelStyle);
                }
            }
            else
            {
                // When not hovered, LabelStyle is applied even if null, which clears any hovered
                // style applied earlier.
                this.SetValue(HeatMapLabel.AppliedLabelStylePropertyKey, this.LabelStyle);
            }
        }
    }
}
