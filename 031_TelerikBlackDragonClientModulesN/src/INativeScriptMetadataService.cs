using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.NativeScript
{
    /// <summary>
    /// The framework metadata service of NativeScript projects: the versions that each NativeScript release
    /// supports.
    /// </summary>
    public interface INativeScriptMetadataService : IFrameworkMetadataService<INativeScriptVersionsMetadata>
    {
    }
}
