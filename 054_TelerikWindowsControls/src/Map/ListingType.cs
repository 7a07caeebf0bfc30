/*
 * Listing kinds; Unknown comes last, so Business, not Unknown, is zero.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum ListingType
    {
        Business,
        CommunityContent,
        Person,
        Unknown
    }
}
