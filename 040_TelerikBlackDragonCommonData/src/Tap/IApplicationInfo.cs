/*
 * Declares a settable AppId string for application-scoped types.
 */
namespace Telerik.BlackDragon.Common.Data.Tap
{
    public interface IApplicationInfo
    {
        string AppId { get; set; }
    }
}
