/*
 * Describes a rename in progress. NewName starts null and is set after construction, and the
 * project comes from the item.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public class ProjectItemRenamingEventArgs : CancelableProjectItemEventArgs
	{
		public FileSystemReference NewName
		{
			get;
			set;
		}

		public ProjectItemRenamingEventArgs(IProjectItem projectItem) : base(projectItem.Project, projectItem)
		{
		}
	}
}
