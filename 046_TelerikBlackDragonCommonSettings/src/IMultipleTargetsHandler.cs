/*
 * Yields the target names found in a file path; MultipleTargetsHandlerExtensions builds its checks
 * and stripping on this.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Settings
{
	public interface IMultipleTargetsHandler
	{
		IEnumerable<string> GetTargets(string filePath);
	}

}
