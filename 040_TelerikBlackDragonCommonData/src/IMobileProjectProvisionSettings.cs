/*
 * Exposes per-project provision names as a read-only ProjectProvisionNameDictionary.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public interface IMobileProjectProvisionSettings
    {
        ProjectProvisionNameDictionary ProjectProvision { get; }
    }
}
