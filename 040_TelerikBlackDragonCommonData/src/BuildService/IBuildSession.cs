/*
 * Build-session contract: a duplex operation session whose callback type is IBuildClientCallback,
 * adding one asynchronous call that builds a project.
 */
namespace Telerik.BlackDragon.Common.Data.BuildService
{
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

    public interface IBuildSession : IOperationSession<IBuildClientCallback>
    {
        Task<BuildResultData> BuildProject(ProjectInfo project, BuildRequestData request);
    }
}
