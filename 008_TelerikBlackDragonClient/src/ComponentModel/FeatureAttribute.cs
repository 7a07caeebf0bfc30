/*
 * Defines class-level composition metadata for features. The extensions report whether tenant
 * metadata names a feature (ServiceType and FeatureName both non-empty) and whether it names a
 * user quota.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
    using System;
    using System.ComponentModel.Composition;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class FeatureAttribute : Attribute, IFeatureMetadata
    {
        public string FeatureId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class TenantFeatureAttribute : Attribute, ITenantFeatureMetadata
    {
        public string ServiceType { get; set; }

        public string FeatureName { get; set; }

        public string UserQuota { get; set; }
    }

    public static class FeatureMetadataExtensions
    {
        public static bool IsFeatureSpecified(this ITenantFeatureMetadata featureMetadata)
        {
            // Both strings are required: ServiceType "X" with an empty FeatureName returns false.
            return !string.IsNullOrEmpty(featureMetadata.ServiceType) && !string.IsNullOrEmpty(featureMetadata.FeatureName);
        }

        public static bool IsQuotaSpecified(this ITenantFeatureMetadata featureMetadata)
        {
            return !string.IsNullOrEmpty(featureMetadata.UserQuota);
        }
    }
}
