using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Validation;
using Telerik.BlackDragon.Common.Validation.Implementation;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    /// <summary>
    /// The minimum iOS version a project targets: the schema lists the allowed versions, the project file stores the chosen one.
    /// </summary>
    public static class MobileProjectMetadataDeploymentTargetExtensions
    {
        public const string DeploymentTargetProperty = "iOSDeploymentTarget";

        /// <summary>
        /// The versions the schema's enum allows for the deployment target; values that are not versions are skipped.
        /// </summary>
        public static IEnumerable<Version> GetDeploymentTargets(this ISchema schema)
        {
            var jsonSchema = schema as JsonSchema;
            if (jsonSchema == null)
            {
                return Enumerable.Empty<Version>();
            }

            Version version;
            return jsonSchema.GetAllowedValues(DeploymentTargetProperty)
                .Where(value => Version.TryParse(value, out version))
                .Select(value => Version.Parse(value))
                .ToArray();
        }

        /// <summary>
        /// Null when the project stores no target or one that is not a version.
        /// </summary>
        public static Version GetDeploymentTarget(this IProjectMetadata projectMetadata)
        {
            Version version;
            return Version.TryParse(projectMetadata.GetProperty(DeploymentTargetProperty, null), out version) ? version : null;
        }

        public static void SetDeploymentTarget(this IProjectMetadata projectMetadata, Version deploymentTarget)
        {
            projectMetadata.SetProperty(DeploymentTargetProperty, deploymentTarget != null ? deploymentTarget.ToString() : null);
        }
    }
}
