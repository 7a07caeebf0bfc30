/*
 * Declares an asynchronous import of a package file entry into a project item container.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IPackageImportService
	{
		Task ImportPackage(IProjectItemContainer itemContainer, IFileSystemEntry fileEntry);
	}
}
