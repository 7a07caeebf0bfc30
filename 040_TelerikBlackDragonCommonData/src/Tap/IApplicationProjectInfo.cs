/*
 * Adds a settable ProjectName to IApplicationInfo, so implementers carry both.
 */
namespace Telerik.BlackDragon.Common.Data.Tap
{
    public interface IApplicationProjectInfo : IApplicationInfo
    {
        string ProjectName { get; set; }
    }
}
