/*
 * Exports the generic context provider base, unchanged, as the MEF provider for the cloud sync
 * context.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Deployment;

    [Export(typeof(IContextProvider<ICloudSyncContext>))]
    internal class CloudSyncContextProvider : ContextProviderBase<ICloudSyncContext>
    {
    }
}
