/*
 * Two location formats; Geographical is zero and the default, the other is Number.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum LocationFormat
    {
        Geographical,
        Number
    }
}
