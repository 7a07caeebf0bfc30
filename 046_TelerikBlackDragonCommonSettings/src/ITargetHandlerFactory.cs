/*
 * Builds a multiple-targets handler from a list of configuration names.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Settings
{
	public interface ITargetHandlerFactory
	{
		IMultipleTargetsHandler GetMultipleTargetsHandler(IEnumerable<string> configurations);
	}
}
