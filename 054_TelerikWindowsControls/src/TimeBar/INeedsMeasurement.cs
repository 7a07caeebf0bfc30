/*
 * Base contract reporting whether an object still needs to be measured.
 */
namespace Telerik.Windows.Controls.TimeBar
{
    internal interface INeedsMeasurement
    {
        bool NeedsMeasurement { get; }
    }
}
