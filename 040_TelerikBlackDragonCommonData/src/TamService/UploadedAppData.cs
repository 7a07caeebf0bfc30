/*
 * Pairs an uploaded app's install URL with its Guid identifier.
 */
using System;

namespace Telerik.BlackDragon.Common.Data.TamService
{
	public class UploadedAppData
	{
		public string InstallUrl { get; set; }

		public Guid Id { get; set; }
	}
}
