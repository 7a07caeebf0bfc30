/*
 * Defines a project as a solution item that also holds project items. It exposes item groups,
 * filtered document types and its items, and it creates, adds and renames items. It checks a child
 * name against a target before adding and finds items by file reference.
 */
using Telerik.BlackDragon.Common.IO;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IProject : ISolutionItem, IProjectItemContainer
	{
		IEnumerable<string> ItemGroups { get; }
		IEnumerable<string> FilteredDocumentTypes { get; }

		IEnumerable<IProjectItem> Items { get; }

		bool IsStartUp { get; }

		/// <summary>
		/// ProjectCreatorExtensions calls this right after CreateProject to attach metadata.
		/// </summary>
		void InitializeMetadata(IProjectMetadata metadata);

		AddingProjectItemValidationResult ValidateAddingChild(string childName, IProjectItemContainer target, bool canOverride);

		void Close();

		IProjectItem CreateProjectItem(FileSystemReference fileSystemReference, IDocumentType documentType);
		void AddChild(IProjectItem newItem, IFileContents contents);
		void RenameProjectItem(IProjectItem oldItem, FileSystemReference newName);

		void NotifyDocumentOpening(DocumentOpeningEventArgs args);

		bool TryGetProjectItem(FileSystemReference file, out IProjectItem item);

		bool ProjectItemExists(FileSystemReference file);
	}
}
