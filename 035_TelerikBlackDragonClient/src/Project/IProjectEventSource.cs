/*
 * Exposes paired events around adding, renaming and removing project items. The first event of
 * each pair uses an argument type with a Cancel flag or a cancelable base.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IProjectEventSource
	{
		event EventHandler<ProjectItemAddingEventArgs> ProjectItemAdding;
		event EventHandler<ProjectItemAddedEventArgs> ProjectItemAdded;

		event EventHandler<ProjectItemRenamingEventArgs> ProjectItemRenaming;
		event EventHandler<ProjectItemRenamedEventArgs> ProjectItemRenamed;

		event EventHandler<CancelableProjectItemEventArgs> ProjectItemRemoving;
		event EventHandler<ProjectItemEventArgs> ProjectItemRemoved;
	}
}
