/*
 * Exports through MEF a registry of ILiveSyncContext objects whose whole behavior comes from
 * ObjectRegistryBase.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services.Implementation;

namespace Telerik.BlackDragon.Client.Mobile
{
    [Export(typeof(ILiveSyncRegistry))]
    internal class LiveSyncRegistry : ObjectRegistryBase<ILiveSyncContext>, ILiveSyncRegistry
    {
    }
}
