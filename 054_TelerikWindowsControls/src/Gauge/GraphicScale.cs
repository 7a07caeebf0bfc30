using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using Telerik.Windows.Controls;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Shapes;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Graphic scale that represents base class for different scale implementations.
    /// </summary>
    public abstract class GraphicScale : ScaleBase
    {
        #region Fields

        const int RangeZIndex = 100;
        const int TickZIndex = 200;
        const int LabelZIndex = 300;
        const int MouseClickBounds = 3;

        bool mouseLeftButtonDown;
        bool scaleIsLoaded;
        bool calculationCollectorSizeInvoked;
        Point mouseLeftButtonDownOrigin;
        InteractiveIndicator movedIndicator;
        Rectangle mouseEventsCollector;
        Point mouseEventsCollectorLocation = new Point(0, 0);
        Size mouseEventsCollectorSize = new Size(0, 0);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the GraphicScale class.
        /// </summary>
        protected GraphicScale()
        {
            this.SetCurrentValue(DistributionProperty, new RegularDistribution());
            this.SetupBinding(this.DefaultRangeGroup, GaugeRangeGroup.LocationProperty, "RangeLocation");
            this.SetupBinding(this.DefaultRangeGroup, GaugeRangeGroup.OffsetProperty, "RangeOffset");
            this.DefaultRangeGroup.ChildrenCollectionChanged += this.TemplatedCollectionChanged;
            this.DefaultRangeGroup.SizeChanged += this.DefaultRangeGroup_RangeSizeChanged;
            this.DefaultRangeGroup.LocationChanged += this.DefaultRangeGroup_LocationChanged;
            this.Loaded += this.GraphicScale_Loaded;
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        ///  Identifies the Distribution dependency property.
        /// </summary>
        public static readonly DependencyProperty DistributionProperty =
            DependencyProperty.Register("Distribution", typeof(IValueDistribution), typeof(GraphicScale), new PropertyMetadata(new RegularDistribution(), DistributionChangedHandler));

        /// <summary>
        ///  Identifies the EndTickOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty EndTickOffsetProperty =
            DependencyProperty.Register("EndTickOffset", typeof(double), typeof(GraphicScale), new PropertyMetadata(double.NaN, TicksAndLabelsPropertiesChangedHandler));

        /// <summary>
        ///  Identifies the EndWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty EndWidthProperty =
            DependencyProperty.Register("EndWidth", typeof(double), typeof(GraphicScale), new PropertyMetadata(double.NaN, ScaleBarWidthChangedHandler));

        /// <summary>
        ///  Identifies the Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        ///  Identifies the IsReversed dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReversedProperty =
            DependencyProperty.Register("IsReversed", typeof(bool), typeof(GraphicScale), new PropertyMetadata(false, ScaleBarWidthChangedHandler));

        /// <summary>
        ///  Identifies the LabelFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty =
            DependencyProperty.Register("LabelFormat", typeof(string), typeof(GraphicScale), new PropertyMetadata("{0:F0}", LabelFormatChangedHandler));

        /// <summary>
        ///  Identifies the LabelLocation dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelLocationProperty =
            DependencyProperty.Register("LabelLocation", typeof(ScaleObjectLocation), typeof(GraphicScale), new PropertyMetadata(ScaleObjectLocation.Outside));

        /// <summary>
        ///  Identifies the LabelOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelOffsetProperty =
            DependencyProperty.Register("LabelOffset", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the LabelTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTemplateProperty =
            DependencyProperty.Register("LabelTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, LabelTemplateChangedHandler));

        /// <summary>
        ///  Identifies the LabelTooltipFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTooltipFormatProperty =
            DependencyProperty.Register("LabelTooltipFormat", typeof(string), typeof(GraphicScale), new PropertyMetadata(null, LabelTooltipChangedHandler));

        /// <summary>
        ///  Identifies the LabelToolTipStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelToolTipStyleProperty =
            DependencyProperty.Register("LabelToolTipStyle", typeof(Style), typeof(GraphicScale), new PropertyMetadata(null, LabelTooltipChangedHandler));

        /// <summary>
        /// Identifies the LabelToolTipTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelToolTipTemplateProperty =
            DependencyProperty.Register("LabelToolTipTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, LabelTooltipChangedHandler));
        
        /// <summary>
        ///  Identifies the LabelUseRangeColor dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelUseRangeColorProperty =
            DependencyProperty.Register("LabelUseRangeColor", typeof(bool), typeof(GraphicScale), new PropertyMetadata(false, LabelUseRangeColorChangedHandler));

        /// <summary>
        ///  Identifies the MajorTickBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickBackgroundProperty =
            DependencyProperty.Register("MajorTickBackground", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        ///  Identifies the MajorTickList dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickListProperty =
            DependencyProperty.Register("MajorTickList", typeof(IEnumerable<double>), typeof(GraphicScale), new PropertyMetadata(null, MajorTickListChangedHandler));

        /// <summary>
        ///  Identifies the MajorTickLocation dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickLocationProperty =
            DependencyProperty.Register("MajorTickLocation", typeof(ScaleObjectLocation), typeof(GraphicScale), new PropertyMetadata(ScaleObjectLocation.OverCenter));

        /// <summary>
        ///  Identifies the MajorTickOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickOffsetProperty =
            DependencyProperty.Register("MajorTickOffset", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MajorTickRelativeHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickRelativeHeightProperty =
            DependencyProperty.Register("MajorTickRelativeHeight", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0.1, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MajorTickRelativeWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickRelativeWidthProperty =
            DependencyProperty.Register("MajorTickRelativeWidth", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0.02, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MajorTicks dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTicksProperty =
            DependencyProperty.Register("MajorTicks", typeof(int), typeof(GraphicScale), new PropertyMetadata(10, TicksAndLabelsPropertiesChangedHandler));
 
        /// <summary>
        ///  Identifies the MajorTickStep dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickStepProperty =
            DependencyProperty.Register("MajorTickStep", typeof(double), typeof(GraphicScale), new PropertyMetadata(double.NaN, TicksAndLabelsPropertiesChangedHandler));

        /// <summary>
        ///  Identifies the MajorTickStroke dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickStrokeProperty =
            DependencyProperty.Register("MajorTickStroke", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        ///  Identifies the MajorTickStrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickStrokeThicknessProperty =
            DependencyProperty.Register("MajorTickStrokeThickness", typeof(double), typeof(GraphicScale), new PropertyMetadata(0d));

        /// <summary>
        ///  Identifies the MajorTickTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickTemplateProperty =
            DependencyProperty.Register("MajorTickTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, TickTemplateChangedHandler));

        /// <summary>
        ///  Identifies the MajorTickTooltipFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickTooltipFormatProperty =
            DependencyProperty.Register("MajorTickTooltipFormat", typeof(string), typeof(GraphicScale), new PropertyMetadata(null, MajorTickTooltipChangedHandler));

        /// <summary>
        ///  Identifies the MajorTickToolTipStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickToolTipStyleProperty =
            DependencyProperty.Register("MajorTickToolTipStyle", typeof(Style), typeof(GraphicScale), new PropertyMetadata(null, MajorTickTooltipChangedHandler));

        /// <summary>
        /// Identifies the MajorTickToolTipTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickToolTipTemplateProperty =
            DependencyProperty.Register("MajorTickToolTipTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, MajorTickTooltipChangedHandler));

        /// <summary>
        ///  Identifies the MajorTickUseRangeColor dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickUseRangeColorProperty =
            DependencyProperty.Register("MajorTickUseRangeColor", typeof(bool), typeof(GraphicScale), new PropertyMetadata(false, TickUseRangeColorChangedHandler));
        
        /// <summary>
        ///  Identifies the MiddleTickBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickBackgroundProperty =
            DependencyProperty.Register("MiddleTickBackground", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        ///  Identifies the MiddleTickLocation dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickLocationProperty =
            DependencyProperty.Register("MiddleTickLocation", typeof(ScaleObjectLocation), typeof(GraphicScale), new PropertyMetadata(ScaleObjectLocation.OverCenter));

        /// <summary>
        ///  Identifies the MiddleTickOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickOffsetProperty =
            DependencyProperty.Register("MiddleTickOffset", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MiddleTickRelativeHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickRelativeHeightProperty =
            DependencyProperty.Register("MiddleTickRelativeHeight", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0.1, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MiddleTickRelativeWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickRelativeWidthProperty =
            DependencyProperty.Register("MiddleTickRelativeWidth", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0.02, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MiddleTicks dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTicksProperty =
            DependencyProperty.Register("MiddleTicks", typeof(int), typeof(GraphicScale), new PropertyMetadata(1, TicksAndLabelsPropertiesChangedHandler));

        /// <summary>
        ///  Identifies the MiddleTickStroke dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickStrokeProperty =
            DependencyProperty.Register("MiddleTickStroke", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        ///  Identifies the MiddleTickStrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickStrokeThicknessProperty =
            DependencyProperty.Register("MiddleTickStrokeThickness", typeof(double), typeof(GraphicScale), new PropertyMetadata(0d));

        /// <summary>
        ///  Identifies the MiddleTickTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickTemplateProperty =
            DependencyProperty.Register("MiddleTickTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, TickTemplateChangedHandler));

        /// <summary>
        ///  Identifies the MiddleTickTooltipFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickTooltipFormatProperty =
            DependencyProperty.Register("MiddleTickTooltipFormat", typeof(string), typeof(GraphicScale), new PropertyMetadata(null, MiddleTickTooltipChangedHandler));

        /// <summary>
        ///  Identifies the MiddleTickToolTipStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickToolTipStyleProperty =
            DependencyProperty.Register("MiddleTickToolTipStyle", typeof(Style), typeof(GraphicScale), new PropertyMetadata(null, MiddleTickTooltipChangedHandler));

        /// <summary>
        /// Identifies the MiddleTickToolTipTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickToolTipTemplateProperty =
            DependencyProperty.Register("MiddleTickToolTipTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, MiddleTickTooltipChangedHandler));
        
        /// <summary>
        ///  Identifies the MiddleTickUseRangeColor dependency property.
        /// </summary>
        public static readonly DependencyProperty MiddleTickUseRangeColorProperty =
            DependencyProperty.Register("MiddleTickUseRangeColor", typeof(bool), typeof(GraphicScale), new PropertyMetadata(false, TickUseRangeColorChangedHandler));

        /// <summary>
        ///  Identifies the MinorTickBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickBackgroundProperty =
            DependencyProperty.Register("MinorTickBackground", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        ///  Identifies the MinorTickLocation dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickLocationProperty =
            DependencyProperty.Register("MinorTickLocation", typeof(ScaleObjectLocation), typeof(GraphicScale), new PropertyMetadata(ScaleObjectLocation.OverCenter));

        /// <summary>
        ///  Identifies the MinorTickOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickOffsetProperty =
            DependencyProperty.Register("MinorTickOffset", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MinorTickRelativeHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickRelativeHeightProperty =
            DependencyProperty.Register("MinorTickRelativeHeight", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0.1, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MinorTickRelativeWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickRelativeWidthProperty =
            DependencyProperty.Register("MinorTickRelativeWidth", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0.02, GridUnitType.Star)));

        /// <summary>
        ///  Identifies the MinorTicks dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTicksProperty =
            DependencyProperty.Register("MinorTicks", typeof(int), typeof(GraphicScale), new PropertyMetadata(1, TicksAndLabelsPropertiesChangedHandler));

        /// <summary>
        ///  Identifies the MinorTickStroke dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickStrokeProperty =
            DependencyProperty.Register("MinorTickStroke", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        ///  Identifies the MinorTickStrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickStrokeThicknessProperty =
            DependencyProperty.Register("MinorTickStrokeThickness", typeof(double), typeof(GraphicScale), new PropertyMetadata(0d));

        /// <summary>
        ///  Identifies the MinorTickTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickTemplateProperty =
            DependencyProperty.Register("MinorTickTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, TickTemplateChangedHandler));

        /// <summary>
        ///  Identifies the MinorTickTooltipFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickTooltipFormatProperty =
            DependencyProperty.Register("MinorTickTooltipFormat", typeof(string), typeof(GraphicScale), new PropertyMetadata(null, MinorTickTooltipChangedHandler));

        /// <summary>
        ///  Identifies the MinorTickToolTipStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickToolTipStyleProperty =
            DependencyProperty.Register("MinorTickToolTipStyle", typeof(Style), typeof(GraphicScale), new PropertyMetadata(null, MinorTickTooltipChangedHandler));

        /// <summary>
        /// Identifies the MinorTickToolTipTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickToolTipTemplateProperty =
            DependencyProperty.Register("MinorTickToolTipTemplate", typeof(DataTemplate), typeof(GraphicScale), new PropertyMetadata(null, MinorTickTooltipChangedHandler));
        
        /// <summary>
        ///  Identifies the MinorTickUseRangeColor dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickUseRangeColorProperty =
            DependencyProperty.Register("MinorTickUseRangeColor", typeof(bool), typeof(GraphicScale), new PropertyMetadata(false, TickUseRangeColorChangedHandler));

        /// <summary>
        ///  Identifies the RangeLocation dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeLocationProperty =
            DependencyProperty.Register("RangeLocation", typeof(ScaleObjectLocation), typeof(GraphicScale), new PropertyMetadata(ScaleObjectLocation.Inside, RangeLocationChangedHandler));

        /// <summary>
        ///  Identifies the RangeOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeOffsetProperty =
            DependencyProperty.Register("RangeOffset", typeof(GaugeMeasure), typeof(GraphicScale), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Star), RangeLocationChangedHandler));

        /// <summary>
        ///  Identifies the ShowFirstLabel dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowFirstLabelProperty =
            DependencyProperty.Register("ShowFirstLabel", typeof(bool), typeof(GraphicScale), new PropertyMetadata(true, TicksAndLabelsPropertiesChangedHandler));

        /// <summary>
        ///  Identifies the ShowLastLabel dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowLastLabelProperty =
            DependencyProperty.Register("ShowLastLabel", typeof(bool), typeof(GraphicScale), new PropertyMetadata(true, TicksAndLabelsPropertiesChangedHandler));

        /// <summary>
        ///  Identifies the StartTickOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty StartTickOffsetProperty =
            DependencyProperty.Register("StartTickOffset", typeof(double), typeof(GraphicScale), new PropertyMetadata(double.NaN, TicksAndLabelsPropertiesChangedHandler));

        /// <summary>
        ///  Identifies the StartWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty StartWidthProperty =
            DependencyProperty.Register("StartWidth", typeof(double), typeof(GraphicScale), new PropertyMetadata(0.1, ScaleBarWidthChangedHandler));

        /// <summary>
        ///  Identifies the Stroke dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(GraphicScale), new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        ///  Identifies the StrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(GraphicScale), new PropertyMetadata(2d));
        
        /// <summary>
        ///  Identifies the TickRangeGroup dependency property.
        /// </summary>
        public static readonly DependencyProperty TickRangeGroupProperty =
            DependencyPropertyExtensions.Register("TickRangeGroup", typeof(GaugeRangeGroup), typeof(GraphicScale), new PropertyMetadata(null, TickRangeGroupChangedHandler, TickRangeGroupCoerceHandler));

        /// <summary>
        ///  Identifies the IsInteractive dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInteractiveProperty = 
            DependencyProperty.Register("IsInteractive", typeof(bool), typeof(ScaleBase), new PropertyMetadata(false, IsInteractiveChangedHandler));
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the distribution that is used when converting scale values to coordinates. Default value is a RegularDistribution.
        /// </summary>
        public IValueDistribution Distribution
        {
            get { return (IValueDistribution)GetValue(DistributionProperty); }
            set { SetValue(DistributionProperty, value); }
        }
        /// <summary>
        /// A value that indicates how far the ticks will be extended at the end of the scale where EndAngle is located.
        /// </summary>
        [SRCategory("Scale")]
        public double EndTickOffset
        {
            get { return (double)GetValue(EndTickOffsetProperty); }
            set { this.SetValue(EndTickOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the bar at the end of the scale where EndAngle is located. Default value is NaN
        /// </summary>
        [SRCategory("Layout")]
        public double EndWidth
        {
            get { return (double)GetValue(EndWidthProperty); }
            set { SetValue(EndWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush that is used when the scale bar is painted. Default value is a white SolidColorBrush.
        /// </summary>
        [SRCategory("Layout")]
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether ticks and values will be shown in a reversed order. Default value is false.
        /// </summary>
        [SRCategory("Scale")]
        public bool IsReversed
        {
            get { return (bool)GetValue(IsReversedProperty); }
            set { SetValue(IsReversedProperty, value); }
        }
        /// <summary>
        /// Gets or sets a format string that returns formatted text for a value. Default value is "{0:F0}".
        /// </summary>
        [SRCategory("Scale")]
        public string LabelFormat
        {
            get { return (string)GetValue(LabelFormatProperty); }
            set { SetValue(LabelFormatProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value of type ScaleObjectLocation that indicates where to show the labels related to the ticks. Default value is ScaleObjectLocation.Outside
        /// </summary>
        [SRCategory("Scale")]
        public ScaleObjectLocation LabelLocation
        {
            get { return (ScaleObjectLocation)GetValue(LabelLocationProperty); }
            set { SetValue(LabelLocationProperty, value); }
        }

        /// <summary>
        /// If LabelLocation is not ScaleObjectLocation.Cross, this property determines the position of labels. 
        /// When LabelOffset is GaugeMeasure(x,GridUnitType.Star), x determines the position relatively to the labels positions defined by LabelLocation, i.e. “0*” will not change it, “0.5*” will move it in half way and “1*” will move labels to TickLocation. If the Value is GaugeMeasure(x,GridUnitType.Pixel) and x is > 0, then the labels will be shifted toward LabelLocation; if x is < 0, the labels will be shifted in opposite direction from LabelLocation.
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure LabelOffset
        {
            get { return (GaugeMeasure)GetValue(LabelOffsetProperty); }
            set { SetValue(LabelOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a template that is used to show labels related to the ticks. Default value is null.
        /// </summary>
        [SRCategory("Scale")]
        public DataTemplate LabelTemplate
        {
            get { return (DataTemplate)GetValue(LabelTemplateProperty); }
            set { this.SetValue(LabelTemplateProperty, value); }
        }
        /// <summary>
        /// Gets or sets a format string for the tooltips of all the scale labels.
        /// </summary>
        public string LabelTooltipFormat
        {
            get { return (string)GetValue(LabelTooltipFormatProperty); }
            set { SetValue(LabelTooltipFormatProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Style for the tooltips of all the tick labels.
        /// </summary>
        public Style LabelToolTipStyle
        {
            get { return (Style)GetValue(LabelToolTipStyleProperty); }
            set { SetValue(LabelToolTipStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets DataTemplate for the tooltips of all the tick labels.
        /// </summary>
        public DataTemplate LabelToolTipTemplate
        {
            get { return (DataTemplate)GetValue(LabelToolTipTemplateProperty); }
            set { SetValue(LabelToolTipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the LabelList items are to take color of the range on a corresponding value. Default value is false.
        /// </summary>
        [SRCategory("Scale")]
        public bool LabelUseRangeColor
        {
            get { return (bool)GetValue(LabelUseRangeColorProperty); }
            set { SetValue(LabelUseRangeColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Brush that is used when the major ticks are painted. Default value is a white SolidColorBrush.
        /// </summary>
        [SRCategory("Scale")]
        public Brush MajorTickBackground
        {
            get { return (Brush)GetValue(MajorTickBackgroundProperty); }
            set { SetValue(MajorTickBackgroundProperty, value); }
        }
        /// <summary>
        /// Gets or sets a list of double values that represents the major ticks. Default value is null.
        /// </summary>
        [SRCategory("Scale")]
        public IEnumerable<double> MajorTickList
        {
            get { return (IEnumerable<double>)GetValue(MajorTickListProperty); }
            set { SetValue(MajorTickListProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value of type ScaleObjectLocation that indicates where to show the major ticks. Default value is ScaleObjectLocation.OverCenter.
        /// </summary>
        [SRCategory("Scale")]
        public ScaleObjectLocation MajorTickLocation
        {
            get { return (ScaleObjectLocation)GetValue(MajorTickLocationProperty); }
            set { SetValue(MajorTickLocationProperty, value); }
        }
        /// <summary>
        /// If MajorTickLocation is not ScaleObjectLocation.Cross, this property determines the position of major ticks. When MajorTickOffset is GaugeMeasure(x,GridUnitType.Star), x determines the position relatively to the ticks positions defined by MajorTickLocation, i.e. “0*” will not change it, “0.5*” will move it in half way and “1*” will move ticks to TickLocation. If the Value is GaugeMeasure(x,GridUnitType.Pixel) and x is > 0, then the ticks will be shifted toward MajorTickLocation; if x is < 0, the ticks will be shifted in opposite direction from MajorTickLocation.
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MajorTickOffset
        {
            get { return (GaugeMeasure)GetValue(MajorTickOffsetProperty); }
            set { SetValue(MajorTickOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines how long the tick is relatively to the ScaleBar. If the GaugeMeasure GridUnitType is Pixel, the MajorTickRelativeHeight is set in pixels. 
        /// If it is Auto, the ticks’ height is calculated on the ArrangeOverride stage. 
        /// If it is Star, the calculation is based on this formula: Value/(SUM (ALL RELATIVE HEIGHTS)). Default value is GaugeMeasure(0.1, GridUnitType.Star).
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MajorTickRelativeHeight
        {
            get { return (GaugeMeasure)GetValue(MajorTickRelativeHeightProperty); }
            set { SetValue(MajorTickRelativeHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines how wide the major tick is in relation to the MajorScale. It can be set in pixels, set to Auto or Star. 
        /// If auto or star, the MajorTickRelativeWidth is calculated in this way: Value = (MajorScaleWidth * MajorTickRelativeWidth.Value) * Relative widths. 
        /// Default value is GaugeMeasure(0.02, GridUnitType.Star)
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MajorTickRelativeWidth
        {
            get { return (GaugeMeasure)GetValue(MajorTickRelativeWidthProperty); }
            set { SetValue(MajorTickRelativeWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of how many ticks are to be shown in the scale. Default value is 10.
        /// </summary>
        [SRCategory("Scale")]
        public int MajorTicks
        {
            get { return (int)GetValue(MajorTicksProperty); }
            set { SetValue(MajorTicksProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets a double value that represents the interval between the major ticks. Default value is double.NaN.
        /// </summary>
        [SRCategory("Scale")]
        public double MajorTickStep
        {
            get { return (double)GetValue(MajorTickStepProperty); }
            set { SetValue(MajorTickStepProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush that is used when drawing the major ticks. Default value is a white SolidColorBrush.
        /// </summary>
        [SRCategory("Scale")]
        public Brush MajorTickStroke
        {
            get { return (Brush)GetValue(MajorTickStrokeProperty); }
            set { SetValue(MajorTickStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a double that specifies the width of the border drawn around the major ticks. Default value is 0.
        /// </summary>
        [SRCategory("Scale")]
        public double MajorTickStrokeThickness
        {
            get { return (double)GetValue(MajorTickStrokeThicknessProperty); }
            set { SetValue(MajorTickStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets a template that is used to show major ticks. Default value is null.
        /// </summary>
        [SRCategory("Scale")]
        public DataTemplate MajorTickTemplate
        {
            get { return (DataTemplate)GetValue(MajorTickTemplateProperty); }
            set { SetValue(MajorTickTemplateProperty, value); }
        }
        /// <summary>
        /// Gets or sets a format string for the tooltips of major ticks. Default value is null.
        /// </summary>
        public string MajorTickTooltipFormat
        {
            get { return (string)GetValue(MajorTickTooltipFormatProperty); }
            set { SetValue(MajorTickTooltipFormatProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Style for the tooltip of major ticks. Default value is null.
        /// </summary>
        public Style MajorTickToolTipStyle
        {
            get { return (Style)GetValue(MajorTickToolTipStyleProperty); }
            set { SetValue(MajorTickToolTipStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataTemplate for the tooltip of major ticks. Default value is null.
        /// </summary>
        public DataTemplate MajorTickToolTipTemplate
        {
            get { return (DataTemplate)GetValue(MajorTickToolTipTemplateProperty); }
            set { SetValue(MajorTickToolTipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the major ticks are to take color of the range on a corresponding value. Default value is false.
        /// </summary>
        [SRCategory("Scale")]
        public bool MajorTickUseRangeColor
        {
            get { return (bool)GetValue(MajorTickUseRangeColorProperty); }
            set { SetValue(MajorTickUseRangeColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush that is used when the middle ticks are painted. Default value is a white SolidColorBrush.
        /// </summary>
        [SRCategory("Scale")]
        public Brush MiddleTickBackground
        {
            get { return (Brush)GetValue(MiddleTickBackgroundProperty); }
            set { SetValue(MiddleTickBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value of type ScaleObjectLocation that indicates where to show the ticks of the type designated as Middle. Default value is ScaleObjectLocation.OverCenter.
        /// </summary>
        [SRCategory("Scale")]
        public ScaleObjectLocation MiddleTickLocation
        {
            get { return (ScaleObjectLocation)GetValue(MiddleTickLocationProperty); }
            set { SetValue(MiddleTickLocationProperty, value); }
        }

        /// <summary>
        /// If MiddleTickLocation is not ScaleObjectLocation.Cross, this property determines the position of middle ticks. When MiddleTickOffset is GaugeMeasure(x,GridUnitType.Star), x determines the position relatively to the ticks positions defined by MiddleTickLocation, i.e. “0*” will not change it, “0.5*” will move it in half way and “1*” will move ticks to TickLocation. If the Value is GaugeMeasure(x,GridUnitType.Pixel) and x is > 0, then the ticks will be shifted toward MiddleTickLocation; if x is < 0, the ticks will be shifted in opposite direction from MiddleTickLocation.
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MiddleTickOffset
        {
            get { return (GaugeMeasure)GetValue(MiddleTickOffsetProperty); }
            set { SetValue(MiddleTickOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines how long the tick is relatively to the ScaleBar. If the GaugeMeasure GridUnitType is Pixel, the MiddleTickRelativeHeight is set in pixels. 
        /// If it is Auto, the ticks’ height is calculated on the ArrangeOverride stage. 
        /// If it is Star, the calculation is based on this formula: Value/(SUM (ALL RELATIVE HEIGHTS)). Default value is GaugeMeasure(0.1, GridUnitType.Star).
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MiddleTickRelativeHeight
        {
            get { return (GaugeMeasure)GetValue(MiddleTickRelativeHeightProperty); }
            set { SetValue(MiddleTickRelativeHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines how wide the middle tick is in relation to the MajorScale. It can be set in pixels, set to Auto or Star. 
        /// If auto or star, the MiddleTickRelativeWidth is calculated in this way: Value = (MajorScaleWidth * MiddleTickRelativeWidth.Value) * Relative widths. 
        /// Default value is GaugeMeasure(0.02, GridUnitType.Star)
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MiddleTickRelativeWidth
        {
            get { return (GaugeMeasure)GetValue(MiddleTickRelativeWidthProperty); }
            set { SetValue(MiddleTickRelativeWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of how many ticks are to be shown in the scale. Default value is 1.
        /// </summary>
        [SRCategory("Scale")]
        public int MiddleTicks
        {
            get { return (int)GetValue(MiddleTicksProperty); }
            set { SetValue(MiddleTicksProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush that is used when drawing the middle ticks. Default value is a white SolidColorBrush.
        /// </summary>
        [SRCategory("Scale")]
        public Brush MiddleTickStroke
        {
            get { return (Brush)GetValue(MiddleTickStrokeProperty); }
            set { SetValue(MiddleTickStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a double that specifies the width of the border drawn around the middle ticks. Default value is 0.
        /// </summary>
        [SRCategory("Scale")]
        public double MiddleTickStrokeThickness
        {
            get { return (double)GetValue(MiddleTickStrokeThicknessProperty); }
            set { SetValue(MiddleTickStrokeThicknessProperty, value); }
        }
        /// <summary>
        /// Gets or sets a template that is used to show middle ticks. Default value is null.
        /// </summary>
        [SRCategory("Scale")]
        public DataTemplate MiddleTickTemplate
        {
            get { return (DataTemplate)GetValue(MiddleTickTemplateProperty); }
            set { SetValue(MiddleTickTemplateProperty, value); }
        }
        /// <summary>
        /// Gets or sets a format string for the tooltips of middle ticks. Default value is null.
        /// </summary>
        public string MiddleTickTooltipFormat
        {
            get { return (string)GetValue(MiddleTickTooltipFormatProperty); }
            set { SetValue(MiddleTickTooltipFormatProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Style for the tooltips of middle ticks. Default value is null.
        /// </summary>
        public Style MiddleTickToolTipStyle
        {
            get { return (Style)GetValue(MiddleTickToolTipStyleProperty); }
            set { SetValue(MiddleTickToolTipStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataTemplate for the tooltips of middle ticks. Default value is null.
        /// </summary>
        public DataTemplate MiddleTickToolTipTemplate
        {
            get { return (DataTemplate)GetValue(MiddleTickToolTipTemplateProperty); }
            set { SetValue(MiddleTickToolTipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the middle ticks are to take color of the range on a corresponding value. Default value is false.
        /// </summary>
        [SRCategory("Scale")]
        public bool MiddleTickUseRangeColor
        {
            get { return (bool)GetValue(MiddleTickUseRangeColorProperty); }
            set { SetValue(MiddleTickUseRangeColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush that is used when the minor ticks are painted. Default value is a white SolidColorBrush.
        /// </summary>
        [SRCategory("Scale")]
        public Brush MinorTickBackground
        {
            get { return (Brush)GetValue(MinorTickBackgroundProperty); }
            set { SetValue(MinorTickBackgroundProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets a value of type ScaleObjectLocation that indicates where to show the ticks of the type designated as Minor. Default value is ScaleObjectLocation.OverCenter.
        /// </summary>
        [SRCategory("Scale")]
        public ScaleObjectLocation MinorTickLocation
        {
            get { return (ScaleObjectLocation)GetValue(MinorTickLocationProperty); }
            set { SetValue(MinorTickLocationProperty, value); }
        }

        /// <summary>
        /// If MinorTickLocation is not ScaleObjectLocation.Cross, this property determines the position of minor ticks. 
        /// When MinorTickOffset is GaugeMeasure(x,GridUnitType.Star), x determines the position relatively to the ticks positions defined by MinorTickLocation, i.e. “0*” will not change it, 
        /// “0.5*” will move it in half way and “1*” will move ticks to TickLocation. 
        /// If the Value is GaugeMeasure(x,GridUnitType.Pixel) and x is > 0, 
        /// then the ticks will be shifted toward MinorTickLocation; if x is < 0, the ticks will be shifted in opposite direction from MinorTickLocation.
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MinorTickOffset
        {
            get { return (GaugeMeasure)GetValue(MinorTickOffsetProperty); }
            set { SetValue(MinorTickOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines how long the tick is relative to the ScaleBar. 
        /// If the GaugeMeasure GridUnitType is Pixel, the MinorTickRelativeHeight is set in pixels. 
        /// If it is Auto, the ticks’ height is calculated on the ArrangeOverride stage. 
        /// If it is Star, the calculation is based on this formula: Value/(SUM (ALL RELATIVE HEIGHTS)). Default value is GaugeMeasure(0.1, GridUnitType.Star).
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MinorTickRelativeHeight
        {
            get { return (GaugeMeasure)GetValue(MinorTickRelativeHeightProperty); }
            set { SetValue(MinorTickRelativeHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that defines how wide the minor tick is in relation to the MajorScale. 
        /// It can be set in a number of ways – pixels, set to Auto or Star. 
        /// If auto or star, the MinorTickRelativeWidth is calculated in this way: 
        /// Value = (MajorScaleWidth * MinorTickRelativeWidth.Value) * Relative widths. Default value is GaugeMeasure(0.02, GridUnitType.Star)
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure MinorTickRelativeWidth
        {
            get { return (GaugeMeasure)GetValue(MinorTickRelativeWidthProperty); }
            set { SetValue(MinorTickRelativeWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of how many ticks of this type are to be shown in the scale. Default value is 1.
        /// </summary>
        [SRCategory("Scale")]
        public int MinorTicks
        {
            get { return (int)GetValue(MinorTicksProperty); }
            set { SetValue(MinorTicksProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush that is used when drawing the minor ticks. Default value is a white SolidColorBrush.
        /// </summary>
        [SRCategory("Scale")]
        public Brush MinorTickStroke
        {
            get { return (Brush)GetValue(MinorTickStrokeProperty); }
            set { SetValue(MinorTickStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a double that specifies the width of the border drawn around the minor ticks. Default value is 0.
        /// </summary>
        [SRCategory("Scale")]
        public double MinorTickStrokeThickness
        {
            get { return (double)GetValue(MinorTickStrokeThicknessProperty); }
            set { SetValue(MinorTickStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets a template that is used to show minor ticks. Default value is null.
        /// </summary>
        [SRCategory("Scale")]
        public DataTemplate MinorTickTemplate
        {
            get { return (DataTemplate)GetValue(MinorTickTemplateProperty); }
            set { SetValue(MinorTickTemplateProperty, value); }
        }
        /// <summary>
        /// Gets or sets a format string for the tooltips of minor ticks. Default value is null.
        /// </summary>
        public string MinorTickTooltipFormat
        {
            get { return (string)GetValue(MinorTickTooltipFormatProperty); }
            set { SetValue(MinorTickTooltipFormatProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Style for the tooltips of minor ticks. Default value is null.
        /// </summary>
        public Style MinorTickToolTipStyle
        {
            get { return (Style)GetValue(MinorTickToolTipStyleProperty); }
            set { SetValue(MinorTickToolTipStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataTemplate for the tooltips of minor ticks. Default value is null.
        /// </summary>
        public DataTemplate MinorTickToolTipTemplate
        {
            get { return (DataTemplate)GetValue(MinorTickToolTipTemplateProperty); }
            set { SetValue(MinorTickToolTipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the minor ticks are to take color of the range on a corresponding value. Default value is false.
        /// </summary>
        [SRCategory("Scale")]
        public bool MinorTickUseRangeColor
        {
            get { return (bool)GetValue(MinorTickUseRangeColorProperty); }
            set { SetValue(MinorTickUseRangeColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value of type ScaleObjectLocation that indicates where to show the Ranges related to the ticks. Default value is ScaleObjectLocation.Inside.
        /// </summary>
        [SRCategory("Scale")]
        public ScaleObjectLocation RangeLocation
        {
            get { return (ScaleObjectLocation)GetValue(RangeLocationProperty); }
            set { SetValue(RangeLocationProperty, value); }
        }

        /// <summary>
        /// If RangeLocation is not ScaleObjectLocation.Cross, this property determines the position of the range base (see RangeSide property). 
        /// When RangeOffset is GaugeMeasure(x,GridUnitType.Star), x determines the position relatively to the base defined by RangeLocation, i.e. “0*” will not change it, 
        /// “0.5*” will move it in half way and “1*” will move ticks to RangeLocation. If the Value is GaugeMeasure(x,GridUnitType.Pixel) and x is > 0, 
        /// then the range will be shifted toward RangeLocation; if x is < 0, the range will be shifted in the opposite direction from RangeLocation.
        /// </summary>
        [SRCategory("Scale")]
        public GaugeMeasure RangeOffset
        {
            get { return (GaugeMeasure)GetValue(RangeOffsetProperty); }
            set { SetValue(RangeOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Label with the lowest value is shown. Default value is true.
        /// </summary>
        [SRCategory("Scale")]
        public bool ShowFirstLabel
        {
            get { return (bool)GetValue(ShowFirstLabelProperty); }
            set { SetValue(ShowFirstLabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Label with the highest value is shown. Default value is true.
        /// </summary>
        [SRCategory("Scale")]
        public bool ShowLastLabel
        {
            get { return (bool)GetValue(ShowLastLabelProperty); }
            set { SetValue(ShowLastLabelProperty, value); }
        }

        /// <summary>
        /// A value that indicates how far the ticks will be extended at the beginning of the scale where StartAngle is located.
        /// </summary>
        [SRCategory("Scale")]
        public double StartTickOffset
        {
            get { return (double)GetValue(StartTickOffsetProperty); }
            set { SetValue(StartTickOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the bar at the beginning of the scale where StartAngle is located. Default value is 0.1
        /// </summary>
        [SRCategory("Layout")]
        public double StartWidth
        {
            get { return (double)GetValue(StartWidthProperty); }
            set { SetValue(StartWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush that is used when the border of the scale bar is painted. Default value is a transparent brush.
        /// </summary>
        [SRCategory("Layout")]
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the border of the scale bar. Default value is 2d.
        /// </summary>
        [SRCategory("Layout")]
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the GaugeRangeGroup that controls the types of scale ticks to which the color of its Ranges will be applied.
        /// </summary>
        public GaugeRangeGroup TickRangeGroup
        {
            get { return (GaugeRangeGroup)GetValue(TickRangeGroupProperty); }
            set { SetValue(TickRangeGroupProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the indicators of the scale can be moved with the mouse. Default value is false.
        /// </summary>
        public bool IsInteractive
        {
            get { return (bool)GetValue(IsInteractiveProperty); }
            set { SetValue(IsInteractiveProperty, value); }
        }

        internal InteractiveIndicator MovedIndicator
        {
            get { return this.movedIndicator; }
        }
        
        internal LabelList LabelList { get; private set; }

        internal System.Windows.Shapes.Path ScalePath
        {
            get
            {
                System.Windows.Shapes.Path scalePath = this.GetTemplateChild("PART_ScalePath") as System.Windows.Shapes.Path;
                return scalePath;
            }
        }

        internal TickList TickList { get; private set; }
     
        /// <summary>
        /// Gets a value of the end of the scale (where the EndAngle is located).
        /// </summary>
        protected internal double EndValue { get; set; }
        /// <summary>
        /// Gets a value indicating whether to use the TickList related to this scale when calculating labels positions and showing ticks.
        /// </summary>
        protected internal bool UseTickList
        {
            get
            {
                bool result = MajorTickList != null && MajorTickList.Count() > 0;
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to use TickSteps related to this scale when calculating labels positions and showing ticks.
        /// </summary>
        protected internal bool UseTickSteps
        {
            get
            {
                bool result = !double.IsNaN(MajorTickStep) && MajorTickStep > 0;
                return result;
            }
        }

        /// <summary>
        /// Gets the number of MajorTicks.
        /// </summary>
        protected internal int MajorTicksCount
        {
            get
            {
                int result = 0;

                bool useTickSteps = this.UseTickSteps;
                bool useTickList = this.UseTickList;

                if (useTickSteps)
                {
                    // Counts step intervals, not tick positions, rounded up so a partial last step
                    // still gets a tick. Example: StartValue 0, EndValue 95, MajorTickStep 10
                    // gives Ceiling(9.5) = 10.
                    result = (int)Math.Ceiling((this.EndValue - this.StartValue) / this.MajorTickStep);
                }
                else if (useTickList)
                {
                    // A list of N tick values gives N - 1 intervals, matching the interval count
                    // the other two branches produce.
                    result = this.MajorTickList.Count() - 1;
                }
                else
                {
                    result = this.MajorTicks;
                }

                // Hiding the last label removes one interval only in step mode. List mode and
                // MajorTicks mode keep their count unchanged.
                if (!ShowLastLabel)
                {
                    if (useTickSteps)
                    {
                        result--;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a value of the beginning of the scale (where the StartAngle is located).
        /// </summary>
        protected internal double StartValue { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a value of the point in which indicator is located.
        /// </summary>
        public abstract double GetValueByPoint(Point point);

        /// <summary>
        /// When overridden in a derived class, this method updates its scale bar. 
        /// </summary>
        protected internal abstract void UpdateScaleBar();

        /// <summary>
        /// Builds the ticks, labels, scale bar and ranges when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The order matters: the lists must exist before UpdateTicksAndLabels can fill them,
            // and the scale bar is rebuilt before ranges are added so range geometry can be
            // computed against it.
            base.OnApplyTemplate();
            this.CreateTickAndLabelList();
            this.UpdateTicksAndLabels();
            this.UpdateScaleBar();
            // removeOld is true so ranges left in Items by an earlier template application are
            // cleared before they are re-added.
            this.UpdateTemplatedCollection(this.Ranges, true);
        }

        /// <summary>
        /// Returns the value of the tick nearest to the given value. If the tick list is null or
        /// empty, the exception is swallowed and the input value is returned unchanged.
        /// </summary>
        internal double GetSnappedToGridValue(double value)
        {
            double newValue = value;
            try
            {
                IEnumerable<TickMark> ticks = this.TickList;
                double minDistance = ticks.Min(tickMark => Math.Abs(ScaleObject.GetValue(tickMark) - newValue));
                // The "<=" against the minimum picks the first tick at the smallest distance, so
                // ties between two equally near ticks resolve in list order.
                TickMark nearestTick = ticks.Where(tickMark => Math.Abs(ScaleObject.GetValue(tickMark) - newValue) <= minDistance).FirstOrDefault();
                if (nearestTick != null)
                {
                    newValue = ScaleObject.GetValue(nearestTick);
                }
            }
            catch
            {
            }

            return newValue;
        }

        /// <summary>
        /// When overridden in a derived class, this method updates ticks and labels.
        /// </summary>
        protected override void UpdateTicksAndLabels()
        {
            // StartValue and EndValue are widened by the optional tick offsets only for a finite,
            // strictly increasing Min..Max. NaN offsets count as zero. Example: Min 0, Max 100,
            // StartTickOffset -5 gives StartValue -5 and EndValue 100.
            if (!double.IsNaN(this.Min) && !double.IsNaN(this.Max) &&
                !double.IsInfinity(this.Min) && !double.IsInfinity(this.Max) && this.Max - this.Min > 0)
            {
                this.StartValue = this.Min + (double.IsNaN(this.StartTickOffset) ? 0 : this.StartTickOffset);
                this.EndValue = this.Max + (double.IsNaN(this.EndTickOffset) ? 0 : this.EndTickOffset);
            }
            else if (this.Max == this.Min)
            {
                this.StartValue = this.EndValue = this.Min;
            }

            // Scale metrics must be recalculated before the tick and label lists are rebuilt,
            // because those lists read StartValue, EndValue and the distribution.
            this.Distribution.CalculateScaleMetrics(this);

            // TickList and LabelList stay null until the template is applied, so property changes
            // arriving earlier only recalculate the metrics.
            if (this.TickList != null)
            {
                this.TickList.Update(this);
            }
            if (this.LabelList != null)
            {
                this.LabelList.Update(this);
            }
        }

        protected override void ScaleObjectChanged(FrameworkElement element)
        {
            base.ScaleObjectChanged(element);
            ContentPresenter presenter = element as ContentPresenter;
            if (presenter != null)
            {
                object content = presenter.Content;
                if (content is TickMark || content is TickLabel || content is GaugeRange)
                {
                    InvokeCalculateMouseEventsCollectorSize();
                }
            }
        }

        internal override TooltipParameters GetTooltipParameter(DependencyObject scaleObject)
        {
            if (scaleObject is GraphicIndicator)
            {
                return base.GetTooltipParameter(scaleObject);
            }

            var p = new TooltipParameters();
            TickMark tick = scaleObject as TickMark;
            GaugeRange range = scaleObject as GaugeRange;
            if (tick != null)
            {
                switch (tick.Type)
                {
                    case TickType.Major:
                        p.Format = this.MajorTickTooltipFormat;
                        p.Style = this.MajorTickToolTipStyle;
                        p.Template = this.MajorTickToolTipTemplate;
                        break;
                    case TickType.Middle:
                        p.Format = this.MiddleTickTooltipFormat;
                        p.Style = this.MiddleTickToolTipStyle;
                        p.Template = this.MiddleTickToolTipTemplate;
                        break;
                    case TickType.Minor:
                        p.Format = this.MinorTickTooltipFormat;
                        p.Style = this.MinorTickToolTipStyle;
                        p.Template = this.MinorTickToolTipTemplate;
                        break;
                }
            }
            else if (scaleObject is TickLabel)
            {
                p.Format = this.LabelTooltipFormat;
                p.Style = this.LabelToolTipStyle;
                p.Template = this.LabelToolTipTemplate;
            }
            else if (range != null)
            {
                p.Format = range.TooltipFormat;
                p.Style = range.ToolTipStyle;
                p.Template = range.ToolTipTemplate;
            }

            return p;
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing on an interactive indicator starts a drag. Pressing anywhere else only
            // records the origin, and the matching button-up decides whether it was a click.
            if (this.IsInteractive)
            {
                if (!this.SetDraggingIndicator(e))
                {
                    this.mouseLeftButtonDown = true;
                    this.mouseLeftButtonDownOrigin = e.GetPosition(this);
                    e.Handled = true;
                }
            }
        }

        private bool SetDraggingIndicator(MouseButtonEventArgs e)
        {
            InteractiveIndicator draggingIndicator = this.GetIndicatorByEvent(e);

            if (draggingIndicator != null)
            {
                this.InitDraggingIndicator(draggingIndicator, e);
                return true;
            }

            return false;
        }

        private InteractiveIndicator GetIndicatorByEvent(MouseButtonEventArgs e)
        {
            List<GraphicIndicator> indicators = new List<GraphicIndicator>();
            GetIndicators(this.Indicators, indicators);
            // The flattened list is reversed so indicators added later are hit-tested first and
            // win over earlier ones drawn beneath them.
            indicators.Reverse();
            foreach (GraphicIndicator indicator in indicators)
            {
                InteractiveIndicator interactiveIndicator = indicator as InteractiveIndicator;
                // Only InteractiveIndicator instances can be dragged; other indicators are skipped
                // even when the mouse is over them.
                if (interactiveIndicator != null && GaugeHelper.CheckMouseEvent(e, indicator))
                {
                    return interactiveIndicator;
                }
            }

            return null;
        }

        internal void InitDraggingIndicator(InteractiveIndicator indicator, MouseButtonEventArgs e)
        {
            // The drag-started notification is sent before the first SetValue, so the indicator
            // already knows it is being dragged when the initial value arrives.
            indicator.OnDragIndicatorStarted();
            this.movedIndicator = indicator;
            double value = this.GetValueByPoint(e.GetPosition(this));
            // The first value is set with the flag true and later mouse-move values with false, so
            // the indicator can treat the initial jump differently from the values that follow.
            indicator.SetValue(value, true);
            // Mouse capture keeps MouseMove and MouseLeftButtonUp coming to the scale after the
            // pointer leaves its bounds. It is released on button-up.
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Handles the MouseMove event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves are ignored unless a drag started on an interactive indicator. Plain clicks do
            // not set MovedIndicator.
            if (this.IsInteractive && this.MovedIndicator != null)
            {
                double value = this.GetValueByPoint(e.GetPosition(this));
                this.MovedIndicator.SetValue(value, false);
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInteractive)
            {
                if (this.MovedIndicator != null)
                {
                    // MovedIndicator is cleared before the capture is released.
                    // ReleaseMouseCapture can raise further mouse events, and these must no longer
                    // move the indicator.
                    InteractiveIndicator indicator = this.movedIndicator;
                    this.movedIndicator = null;
                    this.ReleaseMouseCapture();
                    indicator.OnDragIndicatorFinished();
                }
                else if (this.mouseLeftButtonDown)
                {
                    // A press and release within MouseClickBounds pixels on both axes counts as a
                    // click. Example: down at (10,10) and up at (12,11) is a 2x1 rectangle, which
                    // is a click. A 3-pixel move on either axis is not.
                    Rect position = new Rect(this.mouseLeftButtonDownOrigin, e.GetPosition(this));
                    bool sameMousePosition = position.Width < GraphicScale.MouseClickBounds &&
                        position.Height < GraphicScale.MouseClickBounds;
                    if (sameMousePosition)
                    {
                        double value = this.GetValueByPoint(e.GetPosition(this));
                        // A click on the scale moves every interactive indicator, including those
                        // nested in indicator groups, to the clicked value.
                        GraphicScale.SetValueToIndicators(this.Indicators, value);
                    }
                }

                // The pending-press flag is always reset on button-up, so a later release without
                // a new press is never treated as a click.
                this.mouseLeftButtonDown = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// A visible range group contributes its child ranges to Items; the group itself is never
        /// added. Hidden groups contribute nothing.
        /// </summary>
        void ProcessCollectionItem(DependencyObject scaleObject)
        {
            GaugeRangeGroup rangeGroup = scaleObject as GaugeRangeGroup;
            if (rangeGroup == null)
            {
                this.Items.Add(scaleObject);
            }
            else if (rangeGroup.Visibility == Visibility.Visible)
            {
                // removeOld is false here because the group's own items have not been added yet,
                // so there is nothing to clear.
                this.UpdateTemplatedCollection(rangeGroup.WorkCollection, false);
            }
        }

        private void RefreshRangesGeometry()
        {
            Size parentSize = OriginalSize;
            if (!parentSize.IsEmpty)
            {
                // The ranges are copied to an array before the loop because refreshing geometry
                // can change containers while Items is being enumerated.
                object[] ranges = Items.Cast<object>().Where(item => item is GaugeRange).ToArray();
                foreach (object child in ranges)
                {
                    RefreshRangeGeometry(parentSize, child);
                }
            }
        }

        private void RefreshRangeGeometry(Size parentSize, object child)
        {
            ContentPresenter presenter = this.ItemContainerGenerator.ContainerFromItem(child) as ContentPresenter;
            if (presenter != null)
            {
                GaugeRange range = presenter.Content as GaugeRange;
                try
                {
                    // The range presenter is stretched to the full scale size, because range
                    // geometry is computed in scale coordinates rather than relative to the
                    // presenter.
                    presenter.Width = parentSize.Width;
                    presenter.Height = parentSize.Height;

                    Geometry geometry = GetRangeGeometry(range);
                    range.Geometry = geometry;
                    presenter.Measure(parentSize);
                }
                catch
                { }
            }
        }
               
        /// <summary>
        /// Builds the bar geometry for a range from its own Min, Max, widths, location and offset.
        /// Returns null while ParentSize is empty.
        /// </summary>
        private Geometry GetRangeGeometry(GaugeRange range)
        {
            Geometry geometry = null;
            if (!ParentSize.IsEmpty)
            {
                RadialScale radialScale = this as RadialScale;
                LinearScale linearScale = this as LinearScale;

                BarParameters barParameters = new BarParameters
                {
                    EndWidth = range.EndWidth,
                    Location = ScaleObject.GetLocation(range),
                    Max = range.Max,
                    Min = range.Min,
                    Offset = ScaleObject.GetOffset(range),
                    StartWidth = range.StartWidth
                };

                if (radialScale != null)
                {
                    RadialBarGeometry barGeometry = new RadialBarGeometry(radialScale, barParameters);
                    geometry = barGeometry.GetGeometry(range.Min, range.Max);
                }
                else if (linearScale != null)
                {
                    LinearBarGeometry barGeometry = new LinearBarGeometry(linearScale, barParameters);
                    geometry = barGeometry.GetGeometry(range.Min, range.Max);
                }

                // The geometry is frozen before it is handed to the range, so it can no longer be
                // modified once assigned.
                geometry.Freeze();
            }

            return geometry;
       }

        /// <summary>
        /// Bounds recalculation is coalesced: many triggers within one dispatcher cycle queue a
        /// single deferred calculation, which runs after the current layout work has finished.
        /// </summary>
        private void InvokeCalculateMouseEventsCollectorSize()
        {
            if (this.IsInteractive && !this.calculationCollectorSizeInvoked)
            {
                this.calculationCollectorSizeInvoked = true;
                this.Dispatcher.BeginInvoke(new Action(CalculateMouseEventsCollectorSize));
            }
        }

        private void CalculateMouseEventsCollectorSize()
        {
            // The flag is reset first so a change made while this runs can schedule a fresh
            // calculation.
            this.calculationCollectorSizeInvoked = false;

            if (this.IsInteractive)
            {
                if (this.mouseEventsCollector == null)
                {
                    // A transparent fill, unlike a null fill, makes the rectangle hit-testable, so
                    // clicks in the gaps between ticks and ranges still reach the scale.
                    this.mouseEventsCollector = new Rectangle()
                    {
                        Fill = new SolidColorBrush(Colors.Transparent)
                    };
                    // Inserted at index 0 so it sits beneath later items and ticks, labels and
                    // indicators keep receiving their own mouse hits.
                    this.Items.Insert(0, this.mouseEventsCollector);
                }

                // The corners start at opposite infinities so the first element's bounds replace
                // them. If nothing contributes bounds, they stay infinite and the collector keeps
                // its old size.
                Point leftTop = new Point(double.PositiveInfinity, double.PositiveInfinity);
                Point rightBottom = new Point(double.NegativeInfinity, double.NegativeInfinity);

                if (this.ScalePath != null)
                {
                    this.CalculateBoundsOfElement(this.ScalePath, ref leftTop, ref rightBottom);
                }

                Panel panel = this.GetItemsPanel();
                if (panel != null)
                {
                    this.CalculateBounds(panel, ref leftTop, ref rightBottom);
                }

                if (!double.IsInfinity(leftTop.X) && !double.IsInfinity(leftTop.Y))
                {
                    this.mouseEventsCollectorLocation = leftTop;
                    double differentX = rightBottom.X - leftTop.X;
                    double differentY = rightBottom.Y - leftTop.Y;
                    // A negative width or height means an inverted rectangle was collected, so the
                    // previous arrangement is kept.
                    if (differentX >= 0 && differentY >= 0)
                    {
                        this.mouseEventsCollectorSize = new Size(differentX, differentY);
                        this.ArrangeMouseEventCollector();
                    }
                }
            }
        }

        /// <summary>
        /// Removing the collector from Items and clearing the field lets a later switch back to
        /// interactive create a new one.
        /// </summary>
        private void RemoveMouseEventsCollector()
        {
            if (this.mouseEventsCollector != null)
            {
                this.Items.Remove(this.mouseEventsCollector);
                this.mouseEventsCollector = null;
            }
        }

        private void ArrangeMouseEventCollector()
        {
            Canvas.SetLeft(this.mouseEventsCollector, this.mouseEventsCollectorLocation.X);
            Canvas.SetTop(this.mouseEventsCollector, this.mouseEventsCollectorLocation.Y);
            this.mouseEventsCollector.Width = this.mouseEventsCollectorSize.Width;
            this.mouseEventsCollector.Height = this.mouseEventsCollectorSize.Height;
        }

        private void CalculateBounds(DependencyObject container, ref Point leftTop, ref Point rightBottom)
        {
            int count = VisualTreeHelper.GetChildrenCount(container);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(container, i);
                // Within the loop, child and element refer to the same visual child. Range groups
                // are searched recursively for their ranges.
                FrameworkElement element = VisualTreeHelper.GetChild(container, i) as FrameworkElement;
                if (child is GaugeRangeGroup)
                {
                    this.CalculateBounds(child, ref leftTop, ref rightBottom);   
                }

                ContentPresenter presenter = element as ContentPresenter;
                if (presenter != null)
                {
                    if (presenter.Content is GaugeRange)
                    {
                        // For a range, the bounds of the drawn paths are used, not the presenter.
                        // The presenter spans the whole scale and would cover everything.
                        IEnumerable<Path> paths = element.FindChildrenByType<Path>();
                        foreach (Path path in paths)
                        {
                            this.CalculateBoundsOfElement(path, ref leftTop, ref rightBottom);
                        }
                    }
                    else if (presenter.Content is TickMark)
                    {
                        this.CalculateBoundsOfElement(presenter, ref leftTop, ref rightBottom);
                    }
                    else if (presenter.Content is TickLabel)
                    {
                        this.CalculateBoundsOfElement(presenter, ref leftTop, ref rightBottom);
                    }
                }
            }
        }

        private void CalculateBoundsOfElement(FrameworkElement element, ref Point leftTop, ref Point rightBottom)
        {
            Rect bounds = Rect.Empty;
            Path path = element as Path;
            if (path == null || path.Data != null)
            {
                if (path != null)
                {
                    // A path's data bounds are used only for a non-degenerate scale with Min <
                    // Max. Otherwise bounds stays empty and the path is skipped.
                    if (this.Min < this.Max)
                    {
                        bounds = path.Data.Bounds;
                        if (!bounds.IsEmpty && !double.IsNaN(bounds.Width) && !double.IsInfinity(bounds.Width) &&
                            !double.IsNaN(bounds.Height) && !double.IsInfinity(bounds.Height))
                        {
                            // The bounds are grown by the stroke thickness on every side, so the
                            // stroked outline of the path stays inside the clickable area.
                            // Example: thickness 2 on a 100x10 rect gives 104x14 shifted by
                            // (-2,-2).
                            double thickness = path.StrokeThickness;
                            bounds.X -= thickness;
                            bounds.Y -= thickness;
                            double offset = thickness + thickness;
                            bounds.Width += offset;
                            bounds.Height += offset;
                        }
                    }
                }
                else
                {
                    // Other elements use their measured desired size, which is in their own
                    // coordinates. It is mapped into scale coordinates in UpdateCalculatedBounds.
                    bounds = new Rect(0, 0, element.DesiredSize.Width, element.DesiredSize.Height);
                }

                if (!bounds.IsEmpty && !double.IsNaN(bounds.Width) && !double.IsInfinity(bounds.Width) &&
                    !double.IsNaN(bounds.Height) && !double.IsInfinity(bounds.Height))
                {
                    this.UpdateCalculatedBounds(element, ref leftTop, ref rightBottom, bounds);
                }
            }
        }

        private void UpdateCalculatedBounds(FrameworkElement element, ref Point leftTop, ref Point rightBottom,
            Rect bounds)
        {
            GraphicScale parent = element.GetParent<GraphicScale>();
            // Elements belonging to a nested GraphicScale are ignored. The check also skips the
            // transform while the scale has not been laid out with a non-zero size.
            if (parent == this && this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                GeneralTransform transform = element.TransformToVisual(this);
                bounds = transform.TransformBounds(bounds);
                if (leftTop.X > bounds.X)
                {
                    leftTop.X = bounds.X;
                }
                if (leftTop.Y > bounds.Y)
                {
                    leftTop.Y = bounds.Y;
                }
                if (rightBottom.X < bounds.Right)
                {
                    rightBottom.X = bounds.Right;
                }
                if (rightBottom.Y < bounds.Bottom)
                {
                    rightBottom.Y = bounds.Bottom;
                }
            }
        }


        /// <summary>
        /// Re-applies tooltip settings only to existing tick containers of the given type, so a
        /// change to one tick type's tooltip does not touch the others.
        /// </summary>
        void PrepareTooltipForTicks(TickType tickType)
        {
            IEnumerable<object> ticksByType = this.Items.Cast<object>().Where(
                item => item is TickMark && ((item as TickMark).Type == tickType));

            this.PrepareTooltipForCollection(ticksByType);
        }

        void PrepareTooltipForCollection(IEnumerable<object> items)
        {
            foreach (object child in items)
            {
                var presenter = ItemContainerGenerator.ContainerFromItem(child) as ContentPresenter;
                if (presenter != null)
                {
                    this.PrepareTooltipForScaleObject(child as DependencyObject, presenter);
                }
            }
        }

        void PrepareTooltipForLabels()
        {
            IEnumerable<object> childrenColl = this.Items.Cast<object>().Where(item => item is TickLabel);
            
            this.PrepareTooltipForCollection(childrenColl);
        }

        private void CreateTickAndLabelList()
        {
            if (this.TickList == null)
            {
                this.TickList = new TickList(this);
                this.TickList.CollectionChanged += TemplatedCollectionChanged;

                // The tick range group is set to the default group only when none is assigned. The
                // coerce handler also maps null to the default group.
                if (this.TickRangeGroup == null)
                {
                    this.TickRangeGroup = this.DefaultRangeGroup;
                }
            }

            if (this.LabelList == null)
            {
                this.LabelList = new LabelList(this);
                this.LabelList.CollectionChanged += TemplatedCollectionChanged;
            }
        }
    
        void MajorTicksCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateTicksAndLabels();
        }

        /// <summary>
        /// Removes ranges from Items, including those nested in range groups at any depth, because
        /// ProcessCollectionItem flattens groups into their child ranges.
        /// </summary>
        private void RemoveRanges(GaugeRangeCollection ranges)
        {
            // remove ranges directly in the Items collection
            object[] rangesToRemove = this.Items.Cast<object>().Where(item => item is GaugeRange && ranges.Contains(item as RangeEventSource)).ToArray();
            foreach (object element in rangesToRemove)
            {
                this.Items.Remove(element);
            }

            // remove ranges inside groups
            GaugeRangeGroup[] rangeGroups = 
                ranges.Where(es => es is GaugeRangeGroup).Select(es => es as GaugeRangeGroup).ToArray();            
            foreach (GaugeRangeGroup group in rangeGroups)
            {
                this.RemoveRanges(group.Children);
            }
        }

        private void SetupBinding(DependencyObject element, DependencyProperty property, string propertyPath)
        {
            Binding binding = new Binding(propertyPath);
            binding.Source = this;
            BindingOperations.SetBinding(element, property, binding);
        }

        /// <summary>
        /// Keeps Items in step with the tick list, label list and range collections. Removed items
        /// are taken out first, then new items are added.
        /// </summary>
        private void TemplatedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ITemplatedCollection templatedCollection = sender as ITemplatedCollection;
            if (e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    this.Items.Remove(oldItem);
                }
            }

            GaugeRangeCollection ranges = sender as GaugeRangeCollection;
            if (e.NewItems != null)
            {
                Size parentSize = this.OriginalSize;
                foreach (object newItem in e.NewItems)
                {
                    DependencyObject scaleObject = newItem as DependencyObject;
                    if (scaleObject != null)
                    {
                        this.ProcessCollectionItem(scaleObject);
                        if (ranges != null)
                        {
                            // New ranges get geometry at once, so they do not stay without
                            // geometry until the next measure pass.
                            this.RefreshRangeGeometry(parentSize, newItem);
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.UpdateTemplatedCollection(templatedCollection, true);
            }

            // When the range collection changes, the ticks and labels refresh their values,
            // because those can depend on the ranges covering them.
            if (ranges != null)
            {
                if (this.LabelList != null)
                {
                    this.LabelList.RefreshValues();
                }
                if (this.TickList != null)
                {
                    this.TickList.RefreshValues();
                }
            }
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps one handler of each kind, so repeated Loaded
        /// events never attach duplicates.
        /// </summary>
        private void UpdateMouseEvents()
        {
            this.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
            this.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
            this.MouseMove -= this.OnMouseMove;
            this.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            this.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            this.MouseMove += this.OnMouseMove;
        }

        /// <summary>
        /// Adds the items of a tick list, label list or range collection to Items. With removeOld,
        /// items of that kind are first removed from Items.
        /// </summary>
        private void UpdateTemplatedCollection(ITemplatedCollection templatedCollection, bool removeOld)
        {
            if (templatedCollection != null)
            {
                GaugeRangeCollection ranges = templatedCollection as GaugeRangeCollection;
                if (removeOld)
                {
                    IEnumerable<object> oldItems = null;
                    // Only the tick list and the label list are matched here. For any other
                    // non-range collection, oldItems stays null.
                    if (templatedCollection is TickList)
                    {
                        oldItems = this.Items.Cast<object>().Where(item => item is TickMark);
                    }
                    else if (templatedCollection is LabelList)
                    {
                        oldItems = this.Items.Cast<object>().Where(item => item is TickLabel);
                    }

                    if (ranges != null)
                    {
                        this.RemoveRanges(ranges);
                    }
                    else
                    {
                        object[] itemsToRemove = oldItems.ToArray();
                        foreach (object oldItem in itemsToRemove)
                        {
                            this.Items.Remove(oldItem);
                        }
                    }
                }

                IEnumerable collection = templatedCollection as IEnumerable;
                foreach (object item in collection)
                {
                    DependencyObject scaleObject = item as DependencyObject;
                    if (scaleObject != null)
                    {
                        this.ProcessCollectionItem(scaleObject);
                    }
                }

                if (ranges != null)
                {
                    this.RefreshRangesGeometry();
                }
            }
        }

        /// <summary>
        /// Flattens indicators in visual order, walking into indicator groups at any depth.
        /// </summary>
        static void GetIndicators(UIElementCollection collection, List<GraphicIndicator> result)
        {
            foreach (UIElement element in collection)
            {
                IndicatorGroup group = element as IndicatorGroup;
                GraphicIndicator indicator = element as GraphicIndicator;
                if (indicator != null)
                {
                    result.Add(indicator);
                }
                else if (group != null)
                {
                    GetIndicators(group.Children, result);
                }
            }
        }

        static void SetValueToIndicators(UIElementCollection collection, double value)
        {
            foreach (UIElement element in collection)
            {
                IndicatorGroup group = element as IndicatorGroup;
                InteractiveIndicator indicator = element as InteractiveIndicator;
                if (indicator != null)
                {
                    indicator.SetValue(value, false);
                }
                else if (group != null)
                {
                    SetValueToIndicators(group.Children, value);
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Range size changes are ignored until the scale has loaded, so the tick and label lists
        /// exist and layout can run.
        /// </summary>
        void DefaultRangeGroup_RangeSizeChanged(object sender, EventArgs e)
        {
            if (this.scaleIsLoaded)
            {
                // Ticks and labels are re-checked only when the changed range belongs to the group
                // that colours the ticks. Layout is invalidated in every case.
                if (sender is GaugeRange && (sender as GaugeRange).Group == this.TickRangeGroup)
                {
                    foreach (TickMark tick in this.TickList)
                    {
                        (sender as GaugeRange).Group.CheckRange(tick);
                        tick.RaiseDataPropertyChanged();
                    }
                    foreach (TickLabel label in this.LabelList)
                    {
                        (sender as GaugeRange).Group.CheckRange(label);
                        label.RaiseDataPropertyChanged();
                    }
                }
                this.InvalidateMeasure();
            }
        }

        void DefaultRangeGroup_LocationChanged(object sender, EventArgs e)
        {
            if (this.scaleIsLoaded)
            {
                this.InvalidateMeasure();
            }
        }

        static void DistributionChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null)
            {
                // Indicator positions depend on the distribution, so the indicator group is
                // measured again as well as the ticks and labels.
                scale.DefaultIndicatorGroup.InvalidateMeasure();
                scale.UpdateTicksAndLabels();
            }
        }

        static void LabelFormatChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.LabelList != null)
            {
                scale.InvalidateMeasure();
            }
        }
        
        static void LabelTemplateChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.LabelList != null)
            {
                // The template is pushed to the label list before the update, so the rebuilt
                // labels use the new template.
                scale.LabelList.ItemTemplate = eventArgs.NewValue as DataTemplate;
                scale.LabelList.Update(scale);
            }
        }

        static void LabelUseRangeColorChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.LabelList != null)
            {
                scale.LabelList.Update(scale);
            }
        }

        static void MajorTickListChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null)
            {
                // The handler moves from the old collection to the new one, so in-place edits of
                // an ObservableCollection rebuild the ticks. Other IEnumerable types are read only
                // when this property changes.
                if (eventArgs.OldValue != null)
                {
                    ObservableCollection<double> oldColl = eventArgs.OldValue as ObservableCollection<double>;
                    if (oldColl != null)
                    {
                        oldColl.CollectionChanged -= scale.MajorTicksCollectionChanged;
                    }
                }
                if (eventArgs.NewValue != null)
                {
                    ObservableCollection<double> newColl = eventArgs.NewValue as ObservableCollection<double>;
                    if (newColl != null)
                    {
                        newColl.CollectionChanged += scale.MajorTicksCollectionChanged;
                    }
                }
                scale.UpdateTicksAndLabels();
            }
        }

        static void TicksAndLabelsPropertiesChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null)
            {
                scale.UpdateTicksAndLabels();
            }
        }

        static void IsInteractiveChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null)
            {
                if ((bool)eventArgs.NewValue)
                {
                    scale.InvokeCalculateMouseEventsCollectorSize();
                }
                else
                {
                    // Turning interactivity off removes the transparent hit area, so the scale
                    // stops taking clicks in the gaps between its parts.
                    scale.RemoveMouseEventsCollector();
                }
            }
        }

        static void TickTemplateChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.TickList != null)
            {
                scale.TickList.Update(scale);
            }
        }

        static void MajorTickTooltipChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.TickList != null)
            {
                scale.PrepareTooltipForTicks(TickType.Major);
            }
        }

        static void TickUseRangeColorChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.TickList != null)
            {
                scale.TickList.Update(scale);
            }
        }

        static void TickRangeGroupChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null)
            {
                if (scale.TickList != null)
                {
                    scale.TickList.Update(scale);
                }
                if (scale.LabelList != null)
                {
                    scale.LabelList.Update(scale);
                }               
            }
        }

        /// <summary>
        /// Maps null to the default range group, so TickRangeGroup is never null once coerced.
        /// </summary>
        static object TickRangeGroupCoerceHandler(DependencyObject source, object value)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && value == null)
            {
                value = scale.DefaultRangeGroup;
            }

            return value;
        }

        static void MiddleTickTooltipChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.TickList != null)
            {
                scale.PrepareTooltipForTicks(TickType.Middle);
            }
        }
        
        static void MinorTickTooltipChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.TickList != null)
            {
                scale.PrepareTooltipForTicks(TickType.Minor);
            }
        }

        static void LabelTooltipChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null && scale.LabelList != null)
            {
                scale.PrepareTooltipForLabels();
            }
        }

        static void RangeLocationChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null)
            {
                scale.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Changes to the bar width or direction move every other part, so ticks, labels, range
        /// geometry and indicators are all repositioned.
        /// </summary>
        static void ScaleBarWidthChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicScale scale = source as GraphicScale;
            if (scale != null)
            {
                scale.UpdateScaleBar();
                if (scale.TickList != null)
                {
                    scale.TickList.RefreshPosition(scale);
                }
                if (scale.LabelList != null)
                {
                    scale.LabelList.RefreshPosition(scale);
                }                
                scale.RefreshRangesGeometry();
                scale.DefaultIndicatorGroup.InvalidateMeasure();
            }
        }

        private void GraphicScale_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached on Loaded instead of in the constructor. UpdateMouseEvents
            // removes them first, so a repeated Loaded event adds no duplicates.
            this.UpdateMouseEvents();
            this.scaleIsLoaded = true;
        }

        #endregion

        #region Overrides

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size result = base.ArrangeOverride(finalSize);

            if (!this.ParentSize.IsEmpty)
            {
                // Range presenters are arranged over the full scale after the base arrange. The
                // collector bounds are then recalculated from the new positions.
                object[] ranges = this.Items.Cast<object>().Where(item => item is GaugeRange).ToArray();
                foreach (object child in ranges)
                {
                    ContentPresenter presenter = this.ItemContainerGenerator.ContainerFromItem(child) as ContentPresenter;
                    this.ArrangeContentPresenter(presenter);
                }

                this.InvokeCalculateMouseEventsCollectorSize();
            }

            return result;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            ContentPresenter presenter = element as ContentPresenter;
            DependencyObject o = item as DependencyObject;
            if (presenter != null && o != null)
            {
                // The size handler is detached before the container is reused, so a recycled
                // presenter never keeps a handler from an earlier item.
                presenter.SizeChanged -= this.PresenterSizeChanged;

                GaugeRange range = o as GaugeRange;
                if (range != null)
                {
                    // Geometry and content are cleared when a range's container is cleared, so the
                    // container holds no reference to the removed range.
                    range.Geometry = null;
                    presenter.DataContext = null;
                    presenter.Content = null;
                    presenter.ContentTemplate = null;
                }
            }

            base.ClearContainerForItemOverride(element, item);
        }

        private void ArrangeContentPresenter(ContentPresenter presenter)
        {
            if (presenter != null)
            {
                // Ranges and indicator groups cover the whole scale area. Ticks and labels are
                // positioned by the derived scale and arranged at their Canvas coordinates with
                // their desired size.
                if (presenter.Content is GaugeRange || presenter.Content is IndicatorGroup)
                {
                    if (!this.OriginalSize.IsEmpty)
                    {
                        presenter.Arrange(new Rect(new Point(0, 0), OriginalSize));
                    }
                }
                else
                {
                    this.PositionObject(presenter.Content as DependencyObject);

                    Point position = new Point(Canvas.GetLeft(presenter), Canvas.GetTop(presenter));
                    presenter.Arrange(new Rect(position, presenter.DesiredSize));
                }
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size result = base.MeasureOverride(availableSize);

            // Range geometry is rebuilt on every measure pass, so ranges follow changes in the
            // scale size.
            this.RefreshRangesGeometry();

            return result;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ContentPresenter presenter = element as ContentPresenter;
            DependencyObject scaleObject = item as DependencyObject;
            if (presenter != null && scaleObject != null)
            {
                TickMark tick = scaleObject as TickMark;
                TickLabel label = scaleObject as TickLabel;
                GaugeRange range = scaleObject as GaugeRange;
                IndicatorGroup group = scaleObject as IndicatorGroup;

                if (tick != null)
                {
                    // The Z-order from back to front is ranges (100), ticks (200), then labels
                    // (300). Indicator groups keep their own Z-index.
                    Panel.SetZIndex(presenter, TickZIndex);
                }
                else if (label != null)
                {
                    Panel.SetZIndex(presenter, LabelZIndex);
                }
                else if (range != null)
                {
                    Panel.SetZIndex(presenter, GraphicScale.RangeZIndex);
                }
                else if (group != null)
                {
                    int zIndex = Panel.GetZIndex(group);
                    Panel.SetZIndex(presenter, zIndex);
                }

                if (scaleObject != null)
                {
                    PrepareTooltipForScaleObject(scaleObject, presenter);
                }

                presenter.SizeChanged += this.PresenterSizeChanged;
            }
        }

        protected override void PresenterSizeChanged(object sender, SizeChangedEventArgs e)
        {
            base.PresenterSizeChanged(sender, e);
            ContentPresenter presenter = sender as ContentPresenter;
            // A presenter is arranged again when its size changes, because tick and label
            // positions depend on their measured size.
            this.ArrangeContentPresenter(presenter);
        }

        #endregion
    }
}
