/*
 * Groups regular and interval-span label measurements and builds a two-dimensional string table
 * for each kind, the same shape that MeasureLabels takes as input.
 */
using System.Collections.Generic;

namespace Telerik.Windows.Controls.TimeBar
{
    internal interface ILabelMeasurementGroup : INeedsMeasurement
    {
        IEnumerable<ILabelMeasurement> LabelMeasurements { get; }

        IEnumerable<ILabelMeasurement> IntervalSpanLabelMeasurements { get; }

        string[,] CreateStringMeasurementTable();

        string[,] CreateIntervalSpanStringMeasurementTable();
    }
}
