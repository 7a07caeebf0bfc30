/*
 * Carries a patch's target device platforms, whether it is mandatory, and a project configuration
 * string.
 */
using System.Collections.Generic;

using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.Data
{
	public class PatchData
	{
		public IEnumerable<DevicePlatform> Platforms { get; set; }
		public bool IsMandatory { get; set; }

		public string ProjectConfiguration { get; set; }
	}
}
