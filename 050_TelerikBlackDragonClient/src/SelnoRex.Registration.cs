using Microsoft.VisualStudio.Shell;
using Telerik.BlackDragon.Client.Attributes;
using Telerik.BlackDragon.Client.DebuggerEngine;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties;
using Telerik.SelnoRex.Mobile.ProjectProperties;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The COM classes that the IDE creates by their class ids: the project property pages that the project
    /// nodes name, and the debug engine that DebugEngineService launches. They are registered by assembly
    /// name, found through the extension folder, which the binding path adds to the IDE's probing.
    /// </summary>
    [ProvideBindingPath]
    [ProvideObject(typeof(GeneralPropertyPage))]
    [ProvideObject(typeof(AndroidPropertyPage))]
    [ProvideObject(typeof(iOSPropertyPage))]
    [ProvideObject(typeof(WP8PropertyPage))]
    [ProvideObject(typeof(PluginsPropertyPage))]
    [ProvideObject(typeof(DependenciesPropertyPage))]
    [ProvideObject(typeof(AssetsPropertyPage))]
    [ProvideObject(typeof(AD7Engine))]
    [ProvideDebugEngine(EngineConstants.EngineIdentifier, EngineConstants.EngineName, typeof(AD7Engine))]
    public sealed partial class SelnoRex
    {
    }
}
