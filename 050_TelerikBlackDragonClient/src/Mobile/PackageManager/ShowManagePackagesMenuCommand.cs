/*
 * Registers the Manage Packages menu command for two project types. It requires sign-in and an
 * active subscription, and usage is tracked under PackageManagement. Every other behavior comes
 * from ShowManagePackagesMenuCommandBase.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    [ProjectType(new[]
    {
        "070bcb52-5a75-4f8c-a973-144af0eafcc9",
        "f0a65104-d4f4-4012-b799-f612d75820f6"
    })]
    // ReSharper disable once UnusedMember.Global
    [MenuCommand(260,
        RequiresAuthentication = true,
        RequiresActiveSubscription = true,
        Identifier = AnalyticsIdentifier,
        TrackUsage = true,
        VisibilityBehavior = InteractionItemVisibilityBehavior.Visible,
        TrackCategory = "PackageManagement")]
    public class ShowManagePackagesMenuCommand : ShowManagePackagesMenuCommandBase
    {
        
    }
}
