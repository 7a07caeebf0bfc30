/*
 * Optional MEF metadata giving a service type, a feature name and a user quota; because of
 * DefaultValue(null), each value reads as null when the metadata is not supplied.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.ComponentModel
{
    public interface ITenantFeatureMetadata
    {
        [DefaultValue(null)]
        string ServiceType
        {
            get;
        }

        [DefaultValue(null)]
        string FeatureName
        {
            get;
        }

        [DefaultValue(null)]
        string UserQuota
        {
            get;
        }
    }
}
