/*
 * Declares an asynchronous build of a project from a build request, returning the build result
 * data.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IRemoteBuildService
	{
		Task<BuildResultData> BuildProject(IProject project, BuildRequestData buildRequest);
	}
}
