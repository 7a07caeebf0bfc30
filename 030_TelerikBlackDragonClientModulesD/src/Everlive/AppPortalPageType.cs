/*
 * Lists the portal pages a navigation can target, with Home as zero and the rest numbered upward.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive
{
    public enum AppPortalPageType
    {
        Home = 0,
        Project,
        Settings,
        CloudCodeLog,
        Users,
        Roles,
        Files,
        Items,
        Structure,
        Permissions,
        CloudCode
    }
}
