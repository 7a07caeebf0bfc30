/*
 * Lets closing handlers attach tasks through AddClosingTask, which the raiser can read back
 * through SolutionRelatedTasks. The list starts empty and is exposed only as IEnumerable.
 */
using Telerik.BlackDragon.Client.Project;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
	public class SolutionClosingEventArgs : SolutionEventArgs
	{
		private readonly IList<Task> solutionRelatedTasks;

		public IEnumerable<Task> SolutionRelatedTasks
		{
			get
			{
				return this.solutionRelatedTasks;
			}
		}

		public SolutionClosingEventArgs(ISolution solution) : base(solution)
		{
			this.solutionRelatedTasks = new List<Task>();
		}

		public void AddClosingTask(Task task)
		{
			this.solutionRelatedTasks.Add(task);
		}
	}
}
