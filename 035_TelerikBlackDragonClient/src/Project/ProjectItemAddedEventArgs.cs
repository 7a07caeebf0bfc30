/*
 * Carries an added project item and its file contents. The project is read from the item, so a
 * null item throws.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public class ProjectItemAddedEventArgs : ProjectItemEventArgs
	{
		private readonly IFileContents contents;

		public IFileContents Contents { get { return this.contents; } }

		public ProjectItemAddedEventArgs(IProjectItem projectItem, IFileContents contents) : base(projectItem.Project, projectItem)
		{
			this.contents = contents;
		}
	}
}
