/*
 * Holds the export metadata key for target versions and a flags enum of them; for example, VS10 |
 * VS12 = 5.
 */
using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.IO;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Filtering
{
    public static class VSVersionCompositionConstants
    {
        public const string MetadataName = "VisualStudioTargetVersion";
    }

    [System.Flags]
    public enum VisualStudioVersions
    {
        VS10 = 1,
        VS11 = 2,
        VS12 = 4
    }
}
