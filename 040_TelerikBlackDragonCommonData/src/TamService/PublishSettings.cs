/*
 * Holds publish and public flags, push and email notification choices, and the Guids of the chosen
 * groups.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data.TamService
{
	public class PublishSettings
	{
		public bool IsPublished { get; set; }
		public bool IsPublic { get; set; }
		public bool NotifyByPush { get; set; }
		public bool NotifyByEmail { get; set; }

		public IEnumerable<Guid> Groups { get; set; }
	}
}
