/*
 * Creates a project and attaches its metadata in one call.
 */
using System.ComponentModel;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

/// <summary>
/// Hidden from editor completion lists but still callable as an extension method.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class ProjectCreatorExtensions
{
	public static IProject CreateProject(this IProjectCreator creator, FileSystemReference name, ISolution solution, IProjectMetadata projectMetadata)
	{
		// Order matters, because metadata can only be given to a project after it has been
		// created.
		var project = creator.CreateProject(name, solution);
		project.InitializeMetadata(projectMetadata);

		return project;
	}
}
