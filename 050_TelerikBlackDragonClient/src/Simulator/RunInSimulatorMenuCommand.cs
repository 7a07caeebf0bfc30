/*
 * Concrete run-in-simulator menu command for one project type. It inherits saving, compiling and
 * launching from RunInSimulatorMenuCommandBase and only replaces the caption with one naming the
 * current project.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.Simulator.Services;

namespace Telerik.BlackDragon.Client.Simulator
{
	using System.ComponentModel.Composition;
	using Microsoft.VisualStudioTools.Project;
	using Telerik.BlackDragon.Client.CommandModel;
	using Telerik.BlackDragon.Client.Project;

	/// <summary>
	/// Runs the project in a simulator.
	/// </summary>
	[ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
	[MenuCommand(265, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.Visible)]
	public class RunInSimulatorMenuCommand : RunInSimulatorMenuCommandBase
	{
		/// <inheritdoc/>
		protected override string GetCaptionForProject(WelmelinProjectNode project)
		{
			// For a project file name X the caption reads "Run X in &Simulator", where the
			// ampersand makes S the menu access key.
			return string.Format("Run {0} in &Simulator", project.GetProjectFileName());
		}
	}
}
