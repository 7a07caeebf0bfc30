/*
 * Solution-level counterpart of SolutionItemRenamedEventArgs. It adds the renamed solution and its
 * ApplicationInfo to the old and new references kept by the base, all fixed at construction.
 */
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public class SolutionRenamedEventArgs : ItemRenamedEventArgsBase
	{
		private readonly ISolution solution;
		private readonly ApplicationInfo applicationInfo;

		public ISolution Solution { get { return this.solution; } }
		public ApplicationInfo ApplicationInfo { get { return this.applicationInfo; } }

		public SolutionRenamedEventArgs(ISolution solution, ApplicationInfo applicationInfo, FileSystemReference oldReference, FileSystemReference newReference) : base(oldReference, newReference)
		{
			this.solution = solution;
			this.applicationInfo = applicationInfo;
		}
	}
}
