/*
 * Has the same data as the added event, plus a settable Cancel flag that handlers can set and that
 * starts as false.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public class ProjectItemAddingEventArgs : ProjectItemAddedEventArgs
	{
		public bool Cancel { get; set; }

		public ProjectItemAddingEventArgs(IProjectItem projectItem, IFileContents contents) : base(projectItem, contents)
		{
		}
	}
}
