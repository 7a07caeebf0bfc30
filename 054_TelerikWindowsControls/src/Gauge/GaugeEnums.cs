using System;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Where a scale object is placed relative to the scale bar.
    /// </summary>
    public enum ScaleObjectLocation
    {
        Inside,
        Outside,
        CenterInside,
        CenterOutside,
        OverCenter,
        OverInside,
        OverOutside,
        Cross
    }

    /// <summary>
    /// The kind of a tick mark.
    /// </summary>
    public enum TickType
    {
        Major,
        Middle,
        Minor
    }

    /// <summary>
    /// How labels of a radial scale are rotated.
    /// </summary>
    public enum RotationMode
    {
        None,
        Automatic,
        SurroundIn,
        SurroundOut
    }

    /// <summary>
    /// How an indicator snaps its value.
    /// </summary>
    public enum SnapType
    {
        None,
        ToGrid,
        ToInterval
    }

    /// <summary>
    /// Which of the values collected during the refresh interval an indicator shows.
    /// </summary>
    public enum IndicatorRefreshMode
    {
        Last,
        Average,
        Max,
        Min
    }

    /// <summary>
    /// The indicator member a value mapping reads.
    /// </summary>
    public enum IndicatorValueMember
    {
        Value,
        Duration
    }

    /// <summary>
    /// How a bar indicator takes its colors from the ranges.
    /// </summary>
    public enum RangeColorMode
    {
        Default,
        DefaultAnimated,
        MixedColor,
        ProportionalBrush,
        ProportionalGradient,
        ProportionalLastRangesBrush,
        ProportionalLastRangesGradient,
        HorizontalGradient,
        VerticalGradient
    }

    /// <summary>
    /// The direction of the gradient of a bar indicator.
    /// </summary>
    public enum RangeColorGradientOrientation
    {
        Left,
        Right,
        Top,
        Bottom,
        Center,
        Edges
    }
}
