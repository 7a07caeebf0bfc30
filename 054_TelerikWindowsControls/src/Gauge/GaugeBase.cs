using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// This is a base class designed to uniq the common members of the <see cref="RadCircularGauge"/> and <see cref="RadLinearGauge"/>.
    /// </summary>
    public abstract class GaugeBase : ItemsControl, IThemable
    {
        /// <summary>
        /// DependencyProperty backing the <see cref="CellHeight"/> property.
        /// </summary>
        public static readonly DependencyProperty CellHeightProperty =
          DependencyProperty.Register("CellHeight", typeof(double), typeof(GaugeBase), new PropertyMetadata(double.NaN));

        /// <summary>
        /// DependencyProperty backing the <see cref="CellSize"/> property.
        /// </summary>
        public static readonly DependencyProperty CellSizeProperty =
          DependencyProperty.Register("CellSize", typeof(Size), typeof(GaugeBase), new PropertyMetadata(Size.Empty, new PropertyChangedCallback(CellSizeChangedHandler)));

        /// <summary>
        /// DependencyProperty backing the <see cref="CellWidth"/> property.
        /// </summary>
        public static readonly DependencyProperty CellWidthProperty =
          DependencyProperty.Register("CellWidth", typeof(double), typeof(GaugeBase), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the ScaleStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleStyleProperty =
            DependencyProperty.Register("ScaleStyle", typeof(Style), typeof(GaugeBase), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeBase"/> class.
        /// </summary>
        protected GaugeBase()
        {
            // Each resize recomputes CellSize. The CellSize callback then copies it into
            // CellHeight and CellWidth.
            this.SizeChanged += new SizeChangedEventHandler(this.GaugeBase_SizeChanged);
            this.Loaded += new RoutedEventHandler(this.GaugeBase_Loaded);
        }

        private void GaugeBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The theme is reapplied on load, both to the gauge and to any themable items it
            // holds.
            this.ResetTheme();
        }

        /// <summary>
        /// Gets or sets CellHeight of each element inside gauge.
        /// </summary>
        /// <value>The height of the cell.</value>
        public double CellHeight
        {
            get
            {
                return (double)this.GetValue(CellHeightProperty);
            }
            set
            {
                this.SetValue(CellHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets CellSize of each element inside gauge.
        /// </summary>
        /// <value>The size of the cell.</value>
        public Size CellSize
        {
            get
            {
                return (Size)this.GetValue(CellSizeProperty);
            }
            set
            {
                this.SetValue(CellSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets CellWidth of each element inside gauge.
        /// </summary>
        /// <value>The width of the cell.</value>
        public double CellWidth
        {
            get
            {
                return (double)this.GetValue(CellWidthProperty);
            }
            set
            {
                this.SetValue(CellWidthProperty, value);
            }
        }
        
        /// <summary>
        /// Set only by CalculateCellSize, and always equal to the CellSize it returns.
        /// </summary>
        internal Size OriginalSize { get; set; }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Resets the theme.
        /// </summary>
        public void ResetTheme()
        {
            Theme theme = StyleManager.GetTheme(this);
            if (theme != null)
            {
                // The key pairs the theme type with the runtime type, so derived gauges resolve
                // their own themed style.
                this.DefaultStyleKey = new ThemeResourceKey(theme.GetType(), this.GetType());
            }

            // Themable items are reset as well, so scales follow the gauge's theme.
            foreach (var item in this.Items)
            {
                IThemable themableObject = item as IThemable;
                if (themableObject != null)
                {
                    themableObject.ResetTheme();
                }
            }
        }

        internal void InvalidateCellSize()
        {
            this.CellSize = this.CalculateCellSize();
        }

        /// <summary>
        /// Calculates the size of the cell.
        /// </summary>
        /// <returns></returns>
        protected virtual Size CalculateCellSize()
        {
            Size size = Size.Empty;
            // The gauge's own size is tried first, and the parent's size is used only when that is
            // empty.
            size = ScaleBase.GetFrameworkElementSize(this);
            if (size.IsEmpty)
            {
                FrameworkElement parent = this.GetParent<FrameworkElement>();
                if (parent != null)
                {
                    size = ScaleBase.GetFrameworkElementSize(parent);
                }
            }

            // A size of zero by zero counts as no size, so CellSize stays Empty rather than 0x0.
            if (size.Width == 0 && size.Height == 0)
            {
                size = Size.Empty;
            }

            this.OriginalSize = size;
            return size;
        }

        /// <summary>
        /// This method overrides <see cref="M:System.Windows.FrameworkElement.OnInitialized(System.EventArgs)"/> to set the control's DefaultStyleKey property to the type of this instance.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Sets the default style key from GaugeBase after the base initialization has run.
            StyleManager.SetDefaultStyleKey(this, typeof(GaugeBase));
        }

        /// <summary>When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to be used by the Silverlight automation infrastructure.
        /// </summary>
        /// <returns>The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        ///   </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Telerik.Windows.Automation.Peers.GaugeBaseAutomationPeer(this);
        }

        /// <summary>
        /// Called when the <see cref="P:System.Windows.Controls.ItemsControl.Items"/> property changes.
        /// </summary>
        /// <param name="e">Information about the change.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            
            // Only newly added scales are rethemed. A Reset carries no new items, so every current
            // item is rethemed instead.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ScaleBase scale = item as ScaleBase;
                    if (scale != null)
                    {
                        scale.ResetTheme();
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in this.Items)
                {
                    ScaleBase scale = item as ScaleBase;
                    if (scale != null)
                    {
                        scale.ResetTheme();
                    }
                }
            }
        }

        private static void CellSizeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GaugeBase gauge = source as GaugeBase;
            if (gauge != null)
            {
                // An Empty CellSize has negative infinite dimensions, and those are what
                // CellHeight and CellWidth receive.
                gauge.CellHeight = gauge.CellSize.Height;
                gauge.CellWidth = gauge.CellSize.Width;
            }
        }

        void GaugeBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.InvalidateCellSize();
        }
    }
}
