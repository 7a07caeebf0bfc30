/*
 * Gives each implementer a FileSystemReference property that locates it.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IFileSystemObject
	{
		FileSystemReference FileSystemReference { get; }
	}
}
