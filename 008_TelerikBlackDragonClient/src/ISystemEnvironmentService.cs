/*
 * Reports whether .NET Framework 4.5 is installed.
 */
namespace Telerik.BlackDragon.Client
{
    public interface ISystemEnvironmentService
    {
        bool IsNet45Installed();
    }
}
