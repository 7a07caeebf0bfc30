namespace Telerik.BlackDragon.Client.Project
{
	public static class SolutionItemContainerExtensions
	{
		/// <summary>
		/// A solution item resolves to its owning solution, a solution to itself; any other
		/// container yields null.
		/// </summary>
		public static ISolution GetSolution(this ISolutionItemContainer container)
		{
			var solutionItem = container as ISolutionItem;
			if (solutionItem != null)
				return solutionItem.Solution;

			var solution = container as ISolution;
			if (solution != null)
				return solution;

			return null;
		}
	}
}
