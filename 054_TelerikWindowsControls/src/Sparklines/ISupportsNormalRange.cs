/*
 * Holds a normal range's top and bottom values and whether it is shown.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    internal interface ISupportsNormalRange
    {
        double NormalRangeTop { get; set; }
        double NormalRangeBottom { get; set; }
        bool ShowNormalRange { get; set; }
    }
}
