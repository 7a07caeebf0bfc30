using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    /// <summary>
    /// All members return tasks and must be awaited, including GetAppBuilderProjects,
    /// CreateCloudApp and TryImportCode, whose names lack the Async suffix.
    /// </summary>
    public interface ICloudProjectsService
    {
        /// <summary>
        /// Event raised when there is a new Cloud App creation in progress.
        /// </summary>
        event EventHandler CloudAppCreated;

        /// <summary>
        /// Gets cloud's applications list
        /// </summary>
        Task<IEnumerable<TapApplication>> GetCloudApplicationsAsync();

        /// <summary>
        /// Gets the list of projects of the given cloud's application
        /// </summary>
        Task<IEnumerable<ProjectData>> GetAppBuilderProjects(ApplicationInfo appInfom);

        /// <summary>
        /// Downloads and creates a solution of the given cloud project
        /// </summary>
        Task DownloadCloudProjectAsync(string appId, string location, string projectName);

        /// <summary>
        /// Creates a cloud application with given project name and application description
        /// </summary>
        Task<string> CreateCloudApp(string projectName, string description, WelmelinProjectNode project);

        /// <summary>
        /// Imports project from given server id and name
        /// </summary>
        Task<bool> TryImportCode(string appId, string projectName, WelmelinProjectNode project);
    }
}
