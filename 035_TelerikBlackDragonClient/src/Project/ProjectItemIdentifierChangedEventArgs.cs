/*
 * Works like MetadataIdentifierChangedEventArgs but also names the project item whose identifier
 * changed. All three values are set once in the constructor.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
	public class ProjectItemIdentifierChangedEventArgs : EventArgs
	{
		public IProjectItem ProjectItem { get; private set; }
		public string OldIdentifier { get; private set; }
		public string NewIdentifier { get; private set; }

		public ProjectItemIdentifierChangedEventArgs(IProjectItem projectItem, string oldIdentifier, string newIdentifier)
		{
			this.ProjectItem = projectItem;
			this.OldIdentifier = oldIdentifier;
			this.NewIdentifier = newIdentifier;
		}
	}
}
