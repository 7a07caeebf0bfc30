/*
 * Per-platform migrator that updates project metadata once that platform has been activated in the
 * project.
 */
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IPlatformMetadataMigrator
    {
        DevicePlatform Platform { get; }
        void MigrateAfterActivation(IProjectMetadata projectMetadata);
    }
}
