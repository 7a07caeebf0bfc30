using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents settings that define how the content of the <see cref="RadHeatMap"/> will be displayed in the tooltip.
    /// </summary>
    public class HeatMapToolTipSettings : InheritanceContextPropagator
    {
        /// <summary>
        /// Provides access to the <see cref="ToolTipTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty =
            DependencyProperty.Register(HeatMapToolTipSettings.ToolTipTemplatePropertyName,
                                        typeof(DataTemplate),
                                        typeof(HeatMapToolTipSettings),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Provides access to the <see cref="ShowDuration"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowDurationProperty =
            DependencyProperty.Register("ShowDuration",
                                        typeof(int),
                                        typeof(HeatMapToolTipSettings),
                                        new PropertyMetadata(5000));

        /// <summary>
        /// Provides access to the <see cref="InitialShowDelay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InitialShowDelayProperty =
            DependencyPropertyExtensions.Register("InitialShowDelay",
                                                  typeof(int),
                                                  typeof(HeatMapToolTipSettings),
                                                  new FrameworkPropertyMetadata(400,
                                                                                null,
                                                                                CoerceToNonNegative));

        /// <summary>
        /// Provides access to the <see cref="Placement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty =
            DependencyPropertyExtensions.Register(HeatMapToolTipSettings.PlacementPropertyName,
                                                  typeof(PlacementMode),
                                                  typeof(HeatMapToolTipSettings),
                                                  new FrameworkPropertyMetadata(PlacementMode.Mouse));

        /// <summary>
        /// Provides access to the <see cref="PlacementRectangle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementRectangleProperty =
            DependencyPropertyExtensions.Register(HeatMapToolTipSettings.PlacementRectanglePropertyName,
                                                  typeof(Rect),
                                                  typeof(HeatMapToolTipSettings),
                                                  new FrameworkPropertyMetadata(Rect.Empty));

        /// <summary>
        /// Provides access to the <see cref="PlacementTarget"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyPropertyExtensions.Register(HeatMapToolTipSettings.PlacementTargetPropertyName,
                                                  typeof(UIElement),
                                                  typeof(HeatMapToolTipSettings),
                                                  new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Provides access to the <see cref="HorizontalOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyPropertyExtensions.Register(HeatMapToolTipSettings.HorizontalOffsetPropertyName,
                                                  typeof(double),
                                                  typeof(HeatMapToolTipSettings),
                                                  new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Provides access to the <see cref="VerticalOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyPropertyExtensions.Register(HeatMapToolTipSettings.VerticalOffsetPropertyName,
                                                  typeof(double),
                                                  typeof(HeatMapToolTipSettings),
                                                  new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Provides access to the <see cref="ToolTipFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipFormatProperty =
            DependencyPropertyExtensions.Register(HeatMapToolTipSettings.ToolTipFormatPropertyName,
                                                  typeof(string),
                                                  typeof(HeatMapToolTipSettings),
                                                  new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ToolTipTemplate"/> property name.
        /// </summary>
        internal const string ToolTipTemplatePropertyName = "ToolTipTemplate";

        /// <summary>
        /// Identifies the <see cref="Placement"/> property name.
        /// </summary>
        internal const string PlacementPropertyName = "Placement";

        /// <summary>
        /// Identifies the <see cref="PlacementRectangle"/> property name.
        /// </summary>
        internal const string PlacementRectanglePropertyName = "PlacementRectangle";

        /// <summary>
        /// Identifies the <see cref="PlacementTarget"/> property name.
        /// </summary>
        internal const string PlacementTargetPropertyName = "PlacementTarget";

        /// <summary>
        /// Identifies the <see cref="HorizontalOffset"/> property name.
        /// </summary>
        internal const string HorizontalOffsetPropertyName = "HorizontalOffset";

        /// <summary>
        /// Identifies the <see cref="VerticalOffset"/> property name.
        /// </summary>
        internal const string VerticalOffsetPropertyName = "VerticalOffset";

        /// <summary>
        /// Identifies the <see cref="ToolTipFormat"/> property name.
        /// </summary>
        internal const string ToolTipFormatPropertyName = "ToolTipFormat";

        /// <summary>
        /// Kept equal to the ShowDurationProperty default of 5000 by hand; changing one without the
        /// other makes DefaultShowDuration disagree with the value an unset property reports.
        /// </summary>
        private static int defaultShowDuration = 5000;

        /// <summary>
        /// Kept equal to the InitialShowDelayProperty default of 400 by hand, for the same reason
        /// as the show duration default above.
        /// </summary>
        private static int defaultInitialShowDelay = 400;

        /// <summary>
        /// Gets or sets the tool tip template.
        /// </summary>
        [Description("Gets or sets the tool tip template.")]
        public DataTemplate ToolTipTemplate
        {
            get { return (DataTemplate)GetValue(ToolTipTemplateProperty); }
            set { this.SetValue(ToolTipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines how long should the tooltip stay visible before disappearing.
        /// </summary>
        [Description("Gets or sets a value that determines how long should the tooltip stay visible before disappearing.")]
        public int ShowDuration
        {
            get { return (int)GetValue(ShowDurationProperty); }
            set { this.SetValue(ShowDurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the length of time before a tooltip opens.
        /// </summary>
        [Description("Gets or sets the length of time before a tooltip opens.")]
        public int InitialShowDelay
        {
            get { return (int)GetValue(InitialShowDelayProperty); }
            set { this.SetValue(InitialShowDelayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the orientation of the tooltip when it opens, and specifies how the tooltip behaves when it overlaps screen boundaries.
        /// </summary>
        [Description("Gets or sets the orientation of the tooltip when it opens, and specifies how the tooltip behaves when it overlaps screen boundaries.")]
        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { this.SetValue(PlacementProperty, value); }
        }

        /// <summary>
        /// Gets or sets the rectangular area relative to which the tooltip is positioned.
        /// </summary>
        [Description("Gets or sets the rectangular area relative to which the tooltip is positioned.")]
        public Rect PlacementRectangle
        {
            get { return (Rect)GetValue(PlacementRectangleProperty); }
            set { this.SetValue(PlacementRectangleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the object relative to which the tooltip is positioned.
        /// </summary>
        [Description("Gets or sets the object relative to which the tooltip is positioned.")]
        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { this.SetValue(PlacementTargetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the offset from the left of the area that is specified for the tooltip by the
        /// <see cref="PlacementRectangle"/> and <see cref="PlacementTarget"/> properties.
        /// </summary>
        [Description("Gets or sets the offset from the left of the area that is specified for the tooltip by the PlacementRectangle and PlacementTarget properties.")]
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { this.SetValue(HorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the distance from the top of the area that is specified for the tooltip by the <see cref="PlacementRectangle"/> and <see cref="PlacementTarget"/> properties.
        /// </summary>
        [Description("Gets or sets the distance from the top of the area that is specified for the tooltip by the PlacementRectangle and PlacementTarget properties.")]
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { this.SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tool tip format string.
        /// </summary>
        [Description("Gets or sets the tool tip format string.")]
        public string ToolTipFormat
        {
            get { return (string)GetValue(ToolTipFormatProperty); }
            set { this.SetValue(ToolTipFormatProperty, value); }
        }

        /// <summary>
        /// Static, so it reports the hard-coded default and not the value set on any particular
        /// settings instance.
        /// </summary>
        internal static int DefaultShowDuration
        {
            get
            {
                return defaultShowDuration;
            }
        }

        /// <summary>
        /// Static like DefaultShowDuration; a coerced or user-set InitialShowDelay never changes
        /// this value.
        /// </summary>
        internal static int DefaultInitialShowDelay
        {
            get
            {
                return defaultInitialShowDelay;
            }
        }

        /// <summary>
        /// Clamps negative values to zero, for example -250 becomes 0 and 400 stays 400. An int
        /// comes back as an int, so the cast in the InitialShowDelay getter keeps working.
        /// </summary>
        private static object CoerceToNonNegative(DependencyObject element, object baseValue)
        {
            // InitialShowDelay is an int property, so in this class the int branch is the one
            // taken.
            if (baseValue is int)
            {
                int intValue = (int)baseValue;
                int nonnegativeValue = Math.Max(0, intValue);
                return nonnegativeValue;
            }
            else
            {
                // The double branch lets the same callback serve a double property; a boxed value
                // that is neither int nor double throws InvalidCastException here.
                double doubleValue = (double)baseValue;
                double nonnegativeValue = Math.Max(0, doubleValue);
                return nonnegativeValue;
            }
        }
    }
}
