/*
 * A label needing measurement that stores its group size and item size.
 */
namespace Telerik.Windows.Controls.TimeBar
{
    internal interface ILabelMeasurement : INeedsMeasurement
    {
        double GroupSize { get; set; }

        double ItemSize { get; set; }
    }
}
