/*
 * MEF-exported factory that combines a handler for DevicePlatform member names with one for the
 * given configuration names into a MultipleTargetsHandler.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.Settings
{
	[Export(typeof(ITargetHandlerFactory))]
	public class TargetHandlerFactory : ITargetHandlerFactory
	{
		public IMultipleTargetsHandler GetMultipleTargetsHandler(IEnumerable<string> configurations)
		{
			return new MultipleTargetsHandler(
				TargetHandler.CreateFrom<DevicePlatform>(),
				new TargetHandler(configurations));
		}
	}
}
