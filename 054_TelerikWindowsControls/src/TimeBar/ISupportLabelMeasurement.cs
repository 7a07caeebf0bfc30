/*
 * Measures a two-dimensional string table of labels, returning an array of doubles.
 */
namespace Telerik.Windows.Controls.TimeBar
{
    internal interface ISupportLabelMeasurement
    {
        double[] MeasureLabels(string[,] labelTable);
    }
}
