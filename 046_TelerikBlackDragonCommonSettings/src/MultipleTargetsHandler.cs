using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Common.Settings
{
	/// <summary>
	/// Reads target suffixes of several kinds (such as platform and configuration) from a file name, from the last
	/// suffix inwards, each kind at most once. For example, "app.ios.debug.xml" gives "debug" then "ios", the order in
	/// which StripTargets removes them.
	/// </summary>
	public class MultipleTargetsHandler : IMultipleTargetsHandler
	{
		private readonly ITargetHandler[] targetHandlers;

		public MultipleTargetsHandler(params ITargetHandler[] targetHandlers)
		{
			this.targetHandlers = targetHandlers;
		}

		public IEnumerable<string> GetTargets(string filePath)
		{
			var targets = new List<string>();
			var remainingHandlers = this.targetHandlers.ToList();
			var path = filePath;
			string targetName = null;
			ITargetHandler matchingHandler;
			while ((matchingHandler = remainingHandlers.FirstOrDefault(handler => handler.TryGetTarget(path, out targetName))) != null)
			{
				targets.Add(targetName);
				path = TargetHelper.StripTarget(path, targetName);
				remainingHandlers.Remove(matchingHandler);
			}

			return targets;
		}
	}
}
