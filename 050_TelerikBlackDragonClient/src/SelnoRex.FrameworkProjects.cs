/*
 * Registers the Cordova and NativeScript project factories with the shell;
 * RegisterProjectFactories calls this right after registering the default project factory.
 */
using Microsoft.VisualStudio.Shell;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The project types of the two frameworks, Cordova and NativeScript.
    /// </summary>
    [ProvideProjectFactory(typeof(CordovaProjectFactory), null, null, null, null, null)]
    [ProvideProjectFactory(typeof(NativeScriptProjectFactory), null, null, null, null, null)]
    public sealed partial class SelnoRex
    {
        partial void RegisterFrameworkProjectFactories()
        {
            // Compose fills each factory's imports from the package's container before the shell
            // receives it.
            this.RegisterProjectFactory(this.Compose(new CordovaProjectFactory(this)));
            this.RegisterProjectFactory(this.Compose(new NativeScriptProjectFactory(this)));
        }
    }
}
