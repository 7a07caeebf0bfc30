/*
 * Two modes for import: update existing entries, or replace them.
 */
namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    public enum ImportMode
    {
        UpdateExisting,
        ReplaceExisting
    }
}
