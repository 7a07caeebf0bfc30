/*
 * Adds a file reference to a project and reads or writes that file's contents asynchronously.
 */
using Telerik.BlackDragon.Common.IO;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IProjectFilesContainer
	{
		void AddFileToProject(FileSystemReference fileReference);

		Task WriteFileAsync(FileSystemReference fileReference, IFileContents contents);

		Task<IFileContents> ReadFileAsync(FileSystemReference fileReference);
	}
}
