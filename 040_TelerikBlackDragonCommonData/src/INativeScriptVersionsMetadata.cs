/*
 * Read-only metadata listing supported and deprecated framework versions and the names of packages
 * that are configured automatically.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;

    public interface INativeScriptVersionsMetadata
    {
        IEnumerable<NativeScriptFrameworkVersion> SupportedVersions { get; }

        IEnumerable<NativeScriptFrameworkVersion> DeprecatedVersions { get; }

        IEnumerable<string> AutoConfiguredPackages { get; }
    }
}
