/*
 * Returns the metadata provider describing the current project.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface IProjectMetadataService
    {
        IMetadataProvider GetProjectMetadata();
    }
}
