/*
 * Base for rename event arguments that keeps the old and new file-system references given to its
 * constructor. SolutionItemRenamedEventArgs and SolutionRenamedEventArgs extend it.
 */
using System;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public class ItemRenamedEventArgsBase : EventArgs
	{
		/// <summary>
		/// Readonly, so the pair of references is fixed at construction.
		/// </summary>
		private readonly FileSystemReference oldReference;
		private readonly FileSystemReference newReference;

		public FileSystemReference OldReference { get { return this.oldReference; } }
		public FileSystemReference NewReference { get { return this.newReference; } }

		public ItemRenamedEventArgsBase(FileSystemReference oldReference, FileSystemReference newReference)
		{
			this.oldReference = oldReference;
			this.newReference = newReference;
		}
	}
}
