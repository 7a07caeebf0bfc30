/*
 * Declares an output target that shows a cloud code log, loading and clearing it through the
 * context assigned to it.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using Telerik.BlackDragon.Client.Services;

    public interface ICloudCodeLogOutput : IOutputTarget
    {
        ICloudCodeLogContext OutputContext { get; set; }

        void LoadCloudCodeLog();

        void ClearCloudCodeLog();
    }
}
