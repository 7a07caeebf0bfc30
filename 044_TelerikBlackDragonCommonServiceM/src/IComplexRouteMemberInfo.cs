/*
 * Exposes a member's name and its position in the ordering of route members.
 */
namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    public interface IComplexRouteMemberInfo
    {
        string Name { get; }

        int Order { get; }
    }
}
