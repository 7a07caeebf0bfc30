/*
 * Defines the tree of document items. Each item has a file-system reference and descendants, can
 * be renamed and adds commands to a builder. Containers expose their children, and the generic
 * container narrows them to one item type and adds add and remove.
 */
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Common.IO;
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IDocumentItem : IFileSystemObject
	{
		event EventHandler FileSystemReferenceChanged;

		IEnumerable<IDocumentItem> Descendants { get; }

		bool IsVisible { get; }

		bool CanRename { get; }

		void BuildCommandStructure(ICommandBuilder builder);
		void Rename(FileSystemReference newName);
	}

	public interface IDocumentItemContainer : IDocumentItem
	{
		IEnumerable<IDocumentItem> Children { get; }
	}

	public interface IDocumentItemContainer<T> : IDocumentItemContainer where T : IDocumentItem
	{
		/// <summary>
		/// Hides the untyped Children with a typed sequence, so an implementer must supply both
		/// properties.
		/// </summary>
		new IEnumerable<T> Children { get; }

		void AddChild(T child);

		void RemoveChild(T child);
	}
}
