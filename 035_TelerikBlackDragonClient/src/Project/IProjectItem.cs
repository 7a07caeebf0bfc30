/*
 * Defines one node of a project tree. It knows its parent container, owning project and document
 * type. It tracks cut, dirty and open state, with change events for the cut and dirty flags. It
 * opens and closes its document and holds metadata set through InitializeMetadata.
 */
using Telerik.BlackDragon.Client.Documents;
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IProjectItem : IProjectItemContainer
	{
		event EventHandler IsCutChanged;
		event EventHandler IsDirtyChanged;
		event EventHandler ParentChanged;
		/// <summary>
		/// Matches IProjectItemMetadata.IdentifierChanged, and both events use
		/// MetadataIdentifierChangedEventArgs.
		/// </summary>
		event EventHandler<MetadataIdentifierChangedEventArgs> MetadataIdentifierChanged;
		event EventHandler<ProjectItemEventArgs> MetadataInitialized;

		IProjectItemContainer Parent { get; set; }
		IProject Project { get; }
		IDocumentType DocumentType { get; }
		IDocument Document { get; }
		ProjectItemKey ProjectItemKey { get; }
		IItemProperties ItemProperties { get; }

		bool IsCut { get; set; }
		bool IsDirty { get; }

		bool IsOpen { get; }
		bool IsOpening { get; }
		bool IsReadOnly { get; }
		bool CanDelete { get; }
		bool CanCopy { get; }
		bool CanCut { get; }

		Task<IDocument> OpenDocumentAsync();

		void CloseDocument();

		IProjectItemMetadata Metadata { get; }

		void InitializeMetadata(IProjectItemMetadata metadata);
	}
}
