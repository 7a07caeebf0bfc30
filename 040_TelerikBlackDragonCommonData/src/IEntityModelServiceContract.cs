/*
 * Declares lookups of EntityMetaData for a whole workspace or for one project in it, given by key.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Common.Data
{
    public interface IEntityModelServiceContract
    {
        EntityMetaData GetWorkspaceEntityModels(string workspaceName);

        EntityMetaData GetProjectEntityModels(string workspaceName, string projectKey);
    }
}
