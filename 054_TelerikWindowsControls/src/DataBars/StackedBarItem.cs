using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Represents a StackedBarItem in an StackedDataBar.
    /// </summary>
    public class StackedBarItem : Control
    {
        /// <summary>
        /// Identifies the BarHeightPercent dependency property.
        /// </summary>
        public static readonly DependencyProperty BarHeightPercentProperty =
            DependencyProperty.Register("BarHeightPercent", typeof(double), typeof(StackedBarItem), new PropertyMetadata(0.8d));

        /// <summary>
        /// Identifies the BarBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBrushProperty =
            DependencyProperty.Register("BarBrush", typeof(Brush), typeof(StackedBarItem), new PropertyMetadata());
        
        /// <summary>
        /// Identifies the BarBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBorderBrushProperty =
            DependencyProperty.Register("BarBorderBrush", typeof(Brush), typeof(StackedBarItem), new PropertyMetadata());
        
        /// <summary>
        /// Identifies the BarBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBorderThicknessProperty =
            DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(StackedBarItem), new PropertyMetadata());
        
        /// <summary>
        /// Identifies the BarStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty BarStyleProperty =
            DependencyProperty.Register("BarStyle", typeof(Style), typeof(StackedBarItem), new PropertyMetadata());

        /// <summary>
        /// Identifies the ShowToolTip dependency property
        /// </summary>
        public static readonly DependencyProperty ShowToolTipProperty =
            DependencyProperty.Register("ShowToolTip", typeof(bool), typeof(StackedBarItem), new PropertyMetadata());

        /// <summary>
        /// Initializes the static fields of the StackedBarItem type.
        /// </summary>
        static StackedBarItem()
        {       
            // Points WPF at the StackedBarItem default style instead of the one inherited from
            // Control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(StackedBarItem), new FrameworkPropertyMetadata(typeof(StackedBarItem)));
        }

        public StackedBarItem()
        {
            
        }

        /// <summary>
        /// Gets or sets the height percent.
        /// </summary>
        public double BarHeightPercent
        {
            get
            {
                return (double)this.GetValue(BarHeightPercentProperty);
            }
            set
            {
                this.SetValue(BarHeightPercentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the bar brush
        /// </summary>
        /// <value>The bar brush.</value>
        public Brush BarBrush
        {
            get
            {
                return (Brush)this.GetValue(BarBrushProperty);
            }
            set
            {
                this.SetValue(BarBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the bar border brush
        /// </summary>
        /// <value>The bar border brush.</value>
        public Brush BarBorderBrush
        {
            get
            {
                return (Brush)this.GetValue(BarBorderBrushProperty);
            }
            set
            {
                this.SetValue(BarBorderBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the bar border thickness
        /// </summary>
        /// <value>The bar border thickness.</value>
        public double BarBorderThickness
        {
            get
            {
                return (double)this.GetValue(BarBorderThicknessProperty);
            }
            set
            {
                this.SetValue(BarBorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Style of the bar.
        /// </summary>
        /// <value>The Style.</value>
        public Style BarStyle
        {
            get
            {
                return (Style)this.GetValue(BarStyleProperty);
            }
            set
            {
                this.SetValue(BarStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether a tooltip should be shown or not.
        /// </summary>
        public bool ShowToolTip
        {
            get { return (bool)GetValue(ShowToolTipProperty); }
            set { SetValue(ShowToolTipProperty, value); }
        }

        /// <summary>
        /// Called when the object is initialized.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Also registers the default style key with StyleManager, so that themes applied
            // through it resolve the StackedBarItem template.
            StyleManager.SetDefaultStyleKey(this, typeof(StackedBarItem));
        }

        /// <summary>
        /// Returns an automation peer of the StackedBarItem type.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Gives UI automation a peer specific to this type instead of the generic control
            // peer.
            return new StackedBarItemAutomationPeer(this);
        }
    }
}
