/*
 * Declares a yes-or-no check of whether a referenced file is available.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IFileAvailabilityService
	{
		bool IsFileAvailable(FileSystemReference fileSystemReference);
	}
}
