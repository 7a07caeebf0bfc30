/*
 * Concrete build-and-deploy command on project nodes. It is registered as a menu command that
 * needs authentication and an active subscription, and it applies to the two listed project type
 * GUIDs.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.Deploy.Commands
{
    [MenuCommand(
		295,
		RequiresAuthentication = true,
		RequiresActiveSubscription = true,
		VisibilityBehavior = InteractionItemVisibilityBehavior.Visible)]
	[ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
	public class BuildAndDeployMenuCommandOnProject : BuildAndDeployMenuCommandBase
	{
	}
}
