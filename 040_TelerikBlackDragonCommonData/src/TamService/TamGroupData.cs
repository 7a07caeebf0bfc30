/*
 * Pairs a group name with its Guid identifier.
 */
using System;

namespace Telerik.BlackDragon.Common.Data.TamService
{
	public class TamGroupData
	{
		public string Name { get; set; }

		public Guid Id { get; set; }
	}
}
