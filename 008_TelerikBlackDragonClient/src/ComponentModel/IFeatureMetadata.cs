/*
 * Metadata carrying a FeatureId string, such as one of the FeatureConstants values.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
    public interface IFeatureMetadata
    {
        string FeatureId { get; }
    }
}
