using Github.Api.Core;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Github.Api.Models;

namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    /// <summary>
    /// Represents the VC service.
    /// This service contains methods for querying the underlying Git service.
    /// </summary>
    public interface IGithubService
    {
        /// <summary>
        /// Gets a value indicating whether this instance is authorized.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is authorized; otherwise, <c>false</c>.
        /// </value>
        bool IsAuthorized { get; }

        /// <summary>
        /// Initializes the service.
        /// </summary>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <returns></returns>
        Task Initialize(CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Logout.
        /// </summary>
        void Logout();

        /// <summary>
        /// Gets the organizations along with additional information.
        /// </summary>
        Task<IEnumerable<Organization>> GetOrganizationsAsync();

        /// <summary>
        /// Gets the public organization repositories.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="organizationName">Name of the organization.</param>
        /// <returns></returns>
        Task<IEnumerable<Repository>> GetPublicOrganizationRepositoriesAsync(string filter, string organizationName);

        /// <summary>
        /// Gets the organization repositories.
        /// </summary>
        /// <param name="organizationName">Name of the organization.</param>
        /// <returns></returns>
        Task<IEnumerable<Repository>> GetOrganizationRepositoriesAsync(string organizationName);

        /// <summary>
        /// Gets all repositories for the user.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<Repository>> GetRepositoriesAsync();

        /// <summary>
        /// Creates the repository.
        /// </summary>
        /// <param name="organizationName">Name of the organization.</param>
        /// <param name="repositoryInfo">The repository information.</param>
        /// <returns></returns>
        Task<Repository> CreateRepositoryAsync(string organizationName, CreateRepositoryInfo repositoryInfo);

        /// <summary>
        /// Creates the repository
        /// </summary>
        /// <param name="repositoryInfo">The repository information.</param>
        /// <returns></returns>
        Task<Repository> CreateRepositoryAsync(CreateRepositoryInfo repositoryInfo);

        /// <summary>
        /// Gets the collaborators async.
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <returns></returns>
        Task<IEnumerable<User>> GetCollaboratorsAsync(string repositoryName);

        /// <summary>
        /// Gets the collaborators async.
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <param name="accountName">Name of the account.</param>
        /// <returns></returns>
        Task<IEnumerable<User>> GetCollaboratorsAsync(string repositoryName,string accountName);

        /// <summary>
        /// Adds the collaborator.
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        Task AddCollaboratorAsync(string repositoryName,string userName);

        /// <summary>
        /// Adds the collaborator.
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="accountName">Name of the account.</param>
        /// <returns></returns>
        Task AddCollaboratorAsync(string repositoryName,string userName,string accountName);

        /// <summary>
        /// Removes the collaborator.
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        Task RemoveCollaboratorAsync(string repositoryName,string userName);

        /// <summary>
        /// Removes the collaborator.
        /// </summary>
        /// <param name="repositoryName">Name of the repository.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="accountName">Name of the account.</param>
        /// <returns></returns>
        Task RemoveCollaboratorAsync(string repositoryName,string userName,string accountName);

        /// <summary>
        /// Gets the current user profile.
        /// </summary>
        Task<User> GetCurrentUserAsync();

        /// <summary>
        /// Gets the users based on all valid usernames which contain the user name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        Task<IEnumerable<User>> GetUsersAsync(string userName);

        /// <summary>
        /// Gets the repository archive.
        /// </summary>
        /// <param name="repositoryFullName">Full name of the repository.</param>
        /// <param name="archiveType">Type of the archive.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        Task<Stream> GetRepositoryArchive(string repositoryFullName, RepositoryArchiveType archiveType, string token);
	}
}
