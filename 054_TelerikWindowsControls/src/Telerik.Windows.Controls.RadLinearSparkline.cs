/*
 * Draws a line sparkline that can shade a normal range band between NormalRangeBottom and
 * NormalRangeTop using NormalRangeFill. SparklineExtensions.CalculateNormalRect builds the band's
 * rectangle from the current RenderSize and YRange. It is recomputed when either bound changes,
 * when the data changes and when the size changes. Whether the band shows is decided separately by
 * ToggleNormalRangeVisibility, which runs when a bound or ShowNormalRange changes. The line itself
 * is shown or hidden by the ShowLineGeometry and HideLineGeometry overrides, which only flip
 * LineShapeVisibility.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls
{
    [StyleTypedProperty(Property = "LineShapeStyle", StyleTargetType = typeof(Polyline))]
    [TelerikToolboxCategory("Visualization")]
    [TemplatePart(Name = "PART_IndicatorsContainer", Type = typeof(IndicatorsContainer))]
    public class RadLinearSparkline : RadLinearSparklineBase, ISupportsNormalRange
    {
        /// <summary>
        /// NaN means the bound is unset. Both bounds share a callback that recomputes the rectangle
        /// and then re-evaluates visibility.
        /// </summary>
        public static readonly DependencyProperty NormalRangeBottomProperty = DependencyProperty.Register("NormalRangeBottom", typeof(double), typeof(RadLinearSparkline), new PropertyMetadata(double.NaN, OnNormalRangePropertyChanged));
        public static readonly DependencyProperty NormalRangeFillProperty = DependencyProperty.Register("NormalRangeFill", typeof (Brush), typeof (RadLinearSparkline), new PropertyMetadata());
        public static readonly DependencyProperty NormalRangeRectProperty = DependencyProperty.Register("NormalRangeRect", typeof (Rect), typeof (RadLinearSparkline), new PropertyMetadata());
        public static readonly DependencyProperty NormalRangeTopProperty = DependencyProperty.Register("NormalRangeTop", typeof(double), typeof(RadLinearSparkline), new PropertyMetadata(double.NaN, OnNormalRangePropertyChanged));
        /// <summary>
        /// Starts Collapsed and stays so until a bound or ShowNormalRange changes, because
        /// ToggleNormalRangeVisibility runs only from property change callbacks.
        /// </summary>
        public static readonly DependencyProperty NormalRangeVisibilityProperty = DependencyProperty.Register("NormalRangeVisibility", typeof (Visibility), typeof (RadLinearSparkline), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Defaults to true, but the band still needs at least one bound to be set before it
        /// appears.
        /// </summary>
        public static readonly DependencyProperty ShowNormalRangeProperty = DependencyProperty.Register("ShowNormalRange", typeof(bool), typeof(RadLinearSparkline), new PropertyMetadata(true, OnShowNormalRangeChanged));
        public static readonly DependencyProperty LineStrokeProperty = DependencyProperty.Register("LineStroke", typeof (Brush), typeof (RadLinearSparkline), new PropertyMetadata());

        public static readonly DependencyProperty LineShapeStyleProperty = DependencyProperty.Register("LineShapeStyle", typeof (Style), typeof (RadLinearSparkline), new PropertyMetadata());
        public static readonly DependencyProperty LineShapeVisibilityProperty = DependencyProperty.Register("LineShapeVisibility", typeof (Visibility), typeof (RadLinearSparkline), new PropertyMetadata());

        static RadLinearSparkline()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadLinearSparkline), new FrameworkPropertyMetadata(typeof(RadLinearSparkline)));
        }

        public RadLinearSparkline()
        {
        }

        [Description("Gets or sets the normal range bottom")]
        public double NormalRangeBottom
        {
            get
            {
                return (double)GetValue(NormalRangeBottomProperty);
            }
            set
            {
                SetValue(NormalRangeBottomProperty, value);
            }
        }

        [Description("Gets or sets the normal range brush")]
        public Brush NormalRangeFill
        {
            get
            {
                return (Brush) GetValue(NormalRangeFillProperty);
            }
            set
            {
                SetValue(NormalRangeFillProperty, value);
            }
        }

        [Description("Gets or sets the normal range top")]
        public double NormalRangeTop
        {
            get
            {
                return (double)GetValue(NormalRangeTopProperty);
            }
            set
            {
                SetValue(NormalRangeTopProperty, value);
            }
        }

        [Description("Gets or sets a value indicating whether to show normal range")]
        public bool ShowNormalRange
        {
            get
            {
                return (bool)GetValue(ShowNormalRangeProperty);
            }
            set
            {
                SetValue(ShowNormalRangeProperty, value);
            }
        }

        [Description("Gets or sets the line stroke")]
        public Brush LineStroke
        {
            get
            {
                return (Brush) GetValue(LineStrokeProperty);
            }
            set
            {
                SetValue(LineStrokeProperty, value);
            }
        }

        [Description("Gets or sets the LineShapeStyle")]
        public Style LineShapeStyle
        {
            get
            {
                return (Style) GetValue(LineShapeStyleProperty);
            }
            set
            {
                SetValue(LineShapeStyleProperty, value);
            }
        }
        /// <summary>
        /// Hidden from the property grid and IntelliSense. It is written only through
        /// ShowLineGeometry and HideLineGeometry.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Visibility LineShapeVisibility
        {
            get
            {
                return (Visibility) GetValue(LineShapeVisibilityProperty);
            }
            internal set
            {
                SetValue(LineShapeVisibilityProperty, value);
            }
        }

        /// <summary>
        /// The band's computed pixel rectangle. Its private setter means only this class's
        /// recompute paths change it.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Rect NormalRangeRect
        {
            get
            {
                return (Rect)GetValue(NormalRangeRectProperty);
            }
            private set
            {
                SetValue(NormalRangeRectProperty, value);
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Visibility NormalRangeVisibility
        {
            get
            {
                return (Visibility)GetValue(NormalRangeVisibilityProperty);
            }
            private set
            {
                SetValue(NormalRangeVisibilityProperty, value);
            }
        }

        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            // New data can change YRange, which the band's rectangle depends on, so the rectangle
            // is recomputed after the base update.
            this.NormalRangeRect = SparklineExtensions.CalculateNormalRect(this, this.RenderSize, this.YRange);
        }

        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof (RadLinearSparkline));

        }

        protected override void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            base.OnSizeChanged(sender, e);
            // RenderSize feeds the rectangle, so a resize must recompute it. Visibility does not
            // depend on size and is left alone.
            this.NormalRangeRect = SparklineExtensions.CalculateNormalRect(this, this.RenderSize, this.YRange);
        }

        protected override void ShowLineGeometry()
        {
            LineShapeVisibility = Visibility.Visible;
        }

        protected override void HideLineGeometry()
        {
            LineShapeVisibility = Visibility.Collapsed;
        }

        private static void OnNormalRangePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var r = sender as RadLinearSparkline;
            // The rectangle is recomputed before toggling, so a band that becomes visible already
            // has the rectangle for the new bounds.
            r.NormalRangeRect = SparklineExtensions.CalculateNormalRect(r, r.RenderSize, r.YRange);
            r.ToggleNormalRangeVisibility();
        }

        private static void OnShowNormalRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var r = sender as RadLinearSparkline;
            // Only visibility changes here. The rectangle is kept current by the other paths, so
            // showing the band again reuses it as it is.
            r.ToggleNormalRangeVisibility();
        }

        private void ToggleNormalRangeVisibility()
        {
            // Shown when ShowNormalRange is true and at least one bound is set. For example, Top 5
            // with Bottom NaN shows the band, while both NaN hides it whatever ShowNormalRange
            // says.
            var show = this.ShowNormalRange && (!(double.IsNaN(this.NormalRangeTop) && double.IsNaN(this.NormalRangeBottom)));
            if (show)
            {
                this.NormalRangeVisibility = Visibility.Visible;
            }
            else
            {
                this.NormalRangeVisibility = Visibility.Collapsed;
            }
        }
    }
}
