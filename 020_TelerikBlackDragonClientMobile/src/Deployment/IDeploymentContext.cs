/*
 * Holds the shared state a deployment works against: the project with its metadata, info and
 * identity, and settable build and configuration strings. Events report configuration changes and
 * disposal, and an asynchronous call returns a live sync token.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    public interface IDeploymentContext : IDisposable
    {
        event EventHandler ConfigurationChanged;
        event EventHandler Disposing;

        IWelmelinProject Project { get; }
        IProjectMetadata ProjectMetadata { get; }
        ApplicationProjectInfo ProjectInfo { get; }
        IIdentityProvider<string> ProjectIdentity { get; }

        string BuildConfiguration { get; set; }

        string Configuration { get; set; }

        Task<string> GetLiveSyncToken();
    }
}
