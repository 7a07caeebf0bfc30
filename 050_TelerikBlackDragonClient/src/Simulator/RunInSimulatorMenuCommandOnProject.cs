/*
 * Second menu entry, under command ID 293, for the same project type. It reuses the base command's
 * default caption and its compile-and-run behavior unchanged.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
	using Telerik.BlackDragon.Client.Commands;
	using Telerik.BlackDragon.Client.CommandModel;
	using Telerik.BlackDragon.Client.Project;

	[MenuCommand(293, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.Visible)]
	[ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
	public class RunInSimulatorMenuCommandOnProject : RunInSimulatorMenuCommandBase
	{
	}
}
