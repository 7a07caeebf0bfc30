/*
 * Declares how a cloud code log output is opened, either from output info or by reopening an
 * existing one, and how it is closed.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using Telerik.BlackDragon.Client.Services;

    public interface ICloudCodeLogService
    {
        ICloudCodeLogOutput OpenOutput(OutputInfo outputInfo);
        void OpenOutput(ICloudCodeLogOutput cloudCodeLog);
        void CloseOutput(ICloudCodeLogOutput cloudCodeLog);
    }
}
