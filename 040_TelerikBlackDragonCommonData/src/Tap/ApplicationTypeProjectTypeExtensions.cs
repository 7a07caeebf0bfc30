/*
 * Maps each creatable application type to the name of its project type, Cordova for Hybrid and
 * NativeScript for Native.
 */
namespace Telerik.BlackDragon.Common.Data.Tap
{
    using System.Collections.Generic;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ApplicationTypeProjectTypeExtensions
    {
        private static readonly IDictionary<ApplicationType, string> applicationTypeToProjectType = new Dictionary<ApplicationType, string>
        {
            { ApplicationType.Hybrid, "Cordova" },
            { ApplicationType.Native, "NativeScript" }
        };

        public static string ToProjectType(this ApplicationType applicationType)
        {
            // The indexer throws KeyNotFoundException for any type other than Hybrid and Native,
            // which matches the creatable set in IsCreationAllowed.
            return applicationTypeToProjectType[applicationType];
        }
    }
}
