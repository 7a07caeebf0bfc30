/*
 * Reports a renamed project item together with its previous name. The project is taken from the
 * item, so a null item throws.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public class ProjectItemRenamedEventArgs : ProjectItemEventArgs
	{
		private readonly FileSystemReference oldName;

		public FileSystemReference OldName { get { return this.oldName; } }

		public ProjectItemRenamedEventArgs(IProjectItem projectItem, FileSystemReference oldName) : base(projectItem.Project, projectItem)
		{
			this.oldName = oldName;
		}
	}
}
