/*
 * Warning severities numbered from None (0) up to Serious (4), so a higher value means a more
 * severe warning.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum ItineraryWarningSeverity
    {
        None,
        LowImpact,
        Minor,
        Moderate,
        Serious
    }
}
