/*
 * Extends the rename base, which keeps the old and new references, with the renamed solution item
 * and its ApplicationProjectInfo. All four values are fixed at construction.
 */
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public class SolutionItemRenamedEventArgs : ItemRenamedEventArgsBase
	{
		private readonly ISolutionItem solutionItem;
		private readonly ApplicationProjectInfo projectInfo;

		public ISolutionItem SolutionItem { get { return this.solutionItem; } }
		public ApplicationProjectInfo ProjectInfo { get { return this.projectInfo; } }

		public SolutionItemRenamedEventArgs(ISolutionItem solutionItem, ApplicationProjectInfo projectInfo, FileSystemReference oldReference, FileSystemReference newReference) : base(oldReference, newReference)
		{
			this.solutionItem = solutionItem;
			this.projectInfo = projectInfo;
		}
	}
}
