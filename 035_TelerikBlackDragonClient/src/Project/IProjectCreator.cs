/*
 * Creates a project with the given name inside the given solution.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IProjectCreator
	{
		IProject CreateProject(FileSystemReference name, ISolution solution);
	}
}
