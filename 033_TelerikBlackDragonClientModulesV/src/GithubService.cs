/*
 * Supplies a single shared GitHub client for the application and runs the version-control calls
 * against it. On first use it asks the credential store for a username and password, uses them to
 * find or create the authorization tagged with a fixed note, and switches to that authorization's
 * token when one is returned. It then caches the signed-in user's login, which becomes the default
 * account for the collaborator and current-user calls. Most public methods chain onto that lazily
 * built client with ContinueOnDefaultSchedulerWith and Unwrap, while public search, organization
 * listing and archive download each build their own client without the stored credentials. Logout
 * clears the cache and makes the next sign-in prompt again.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Github.Api;
    using Github.Api.Core;
    using Github.Api.Core.Search;
    using Github.Api.Framework;
    using Github.Api.Models;
    using Authorization = Github.Api.Models.Authorization;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IGithubService))]
    [Export]
    public class GithubService : IGithubService
    {
        /// <summary>
        /// GetGithubAuthorization matches this note exactly, so if the value changes,
        /// authorizations created under the old note are no longer found and a new one is created.
        /// </summary>
        const string WelmelinAuthorizationNote = "WelmelinAuth";
        /// <summary>
        /// Null until GetGitHubApi completes and again after Logout; a non-null value means the
        /// login below has already been read.
        /// </summary>
        GitHub githubApi;
        string githubUserName;
        /// <summary>
        /// Passed to the credential store as PromptForSavedPasswods; false at first, set true by
        /// Logout, and reset to false once credentials are accepted.
        /// </summary>
        bool requireCredentials;

        [Import]
        public ICredentialStoreService CredentialStoreService { get; set; }

        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }

        /// <summary>
        /// Builds the client only once. The login is read before the client is stored, so if
        /// GetAuthenticatedUser throws, the field stays null and the next call starts again from
        /// the credential prompt.
        /// </summary>
        async Task<GitHub> GetGitHubApi(CancellationTokenSource cancellationTokenSource)
        {
            if (this.githubApi == null)
            {
                IGitHubApiCredentials credentialsProvider = await GetGithubCredentials(cancellationTokenSource);
                var githubApi = new GitHub(this.HttpClientFactory.CreateHttpClient(), credentialsProvider);
                User user = await githubApi.Users.GetAuthenticatedUser();
                this.githubUserName = user.Login;
                this.githubApi = githubApi;
            }

            return this.githubApi;
        }

        /// <summary>
        /// True only between a completed GetGitHubApi and the next Logout.
        /// </summary>
        public bool IsAuthorized => !string.IsNullOrEmpty(this.githubUserName);

        /// <summary>
        /// The token source is local, so callers cannot cancel. A declined credential prompt still
        /// ends the returned task as cancelled.
        /// </summary>
        private Task<GitHub> GetAuthorizedGitHubApi()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            return this.GetGitHubApi(cancellationTokenSource);
        }

        public Task<IEnumerable<Organization>> GetOrganizationsAsync()
        {
            // Reading t.Result rethrows any sign-in failure inside the continuation, so the
            // unwrapped task fails with it. Every authorized method below uses this pattern.
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Organizations.GetOrganizationsAsync()).Unwrap();
        }

        /// <summary>
        /// Runs without stored credentials and passes 100 as the result limit. The client is
        /// disposed once the search has been awaited.
        /// </summary>
        public async Task<IEnumerable<Repository>> GetPublicOrganizationRepositoriesAsync(string filter, string organizationName)
        {
            using (HttpClient client = HttpClientFactory.CreateHttpClient())
            {
                var githubApi = new GitHub(client);
                var result = await githubApi.Search.FindRepositories(filter, organizationName, default(SearchTargetType), 100).OnDefaultScheduler();

                return result.Items;
            }
        }

        /// <summary>
        /// Also runs without stored credentials, with 100 passed as the limit.
        /// </summary>
        public Task<IEnumerable<Repository>> GetOrganizationRepositoriesAsync(string organizationName)
        {
            var githubApi = new GitHub(HttpClientFactory.CreateHttpClient());
            return githubApi.Repositories.GetOrganizationRepositoriesAsync(organizationName, 100);
        }

        public Task AddCollaboratorAsync(string repositoryName, string userName)
        {
            // githubUserName is read inside the continuation, after GetGitHubApi has set it, so
            // the owner is the signed-in user.
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.AddCollaborator(this.githubUserName, repositoryName, userName)).Unwrap();
        }

        /// <summary>
        /// Same as above, but the repository owner is the given account rather than the signed-in
        /// user.
        /// </summary>
        public Task AddCollaboratorAsync(string repositoryName, string userName, string accountName)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.AddCollaborator(accountName, repositoryName, userName)).Unwrap();
        }

        /// <summary>
        /// Lets the caller supply the token source, which is cancelled when the credential store
        /// does not return credentials.
        /// </summary>
        public Task Initialize(CancellationTokenSource cancellationTokenSource)
        {
            return this.GetGitHubApi(cancellationTokenSource);
        }

        /// <summary>
        /// Only the cached state is reset; the authorization stored on GitHub is left in place.
        /// </summary>
        public void Logout()
        {
            this.githubApi = null;
            this.githubUserName = null;
            this.requireCredentials = true;
        }

        public Task<IEnumerable<User>> GetCollaboratorsAsync(string repositoryName)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.GetCollaborators(this.githubUserName, repositoryName)).Unwrap();
        }

        public Task<IEnumerable<User>> GetCollaboratorsAsync(string repositoryName, string accountName)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.GetCollaborators(accountName, repositoryName)).Unwrap();
        }

        public Task<IEnumerable<Repository>> GetRepositoriesAsync()
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.GetRepositoriesAsync()).Unwrap();
        }

        public Task<Repository> CreateRepositoryAsync(string organizationName, CreateRepositoryInfo repositoryInfo)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.CreateOrganizationRepository(organizationName, repositoryInfo)).Unwrap();
        }

        public Task<Repository> CreateRepositoryAsync(CreateRepositoryInfo repositoryInfo)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.CreateUserRepository(repositoryInfo)).Unwrap();
        }

        public Task<User> GetCurrentUserAsync()
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Users.GetUser(this.githubUserName)).Unwrap();
        }

        public Task<IEnumerable<User>> GetUsersAsync(string userName)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Users.SearchUser(userName)).Unwrap();
        }

        public Task RemoveCollaboratorAsync(string repositoryName, string userName)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.RemoveCollaborator(this.githubUserName, repositoryName, userName)).Unwrap();
        }

        public Task RemoveCollaboratorAsync(string repositoryName, string userName, string accountName)
        {
            return this.GetAuthorizedGitHubApi().ContinueOnDefaultSchedulerWith(t => t.Result.Repositories.RemoveCollaborator(accountName, repositoryName, userName)).Unwrap();
        }

        /// <summary>
        /// The token is optional. Without one, the request is sent with no credentials.
        /// </summary>
        public async Task<Stream> GetRepositoryArchive(string repositoryFullName, RepositoryArchiveType archiveType, string token)
        {
            using (HttpClient client = HttpClientFactory.CreateHttpClient())
            {
                var githubApi = new GitHub(client);
                if (!string.IsNullOrEmpty(token))
                {
                    githubApi.UpdateCrentials(new GitHubApiCredentials() { Token = token });
                }

                Stream archiveStream = await githubApi.Repositories.GetRepositoryArchiveAsync(repositoryFullName, archiveType);

                return archiveStream;
            }
        }

        /// <summary>
        /// Returns the first authorization whose note matches, or null when there is none.
        /// </summary>
        private Task<Authorization> GetGithubAuthorization(GitHub github)
        {
            return github.Authorization.GetAuthorizationsAsync().ContinueOnDefaultSchedulerWith(t => t.Result.Where(auth => auth.Note == WelmelinAuthorizationNote).FirstOrDefault());
        }

        /// <summary>
        /// When the attempt fails with 401 Unauthorized, the method calls itself and runs the whole
        /// prompt again. It keeps doing so until credentials are accepted, another error occurs, or
        /// the prompt is abandoned, which ends as cancellation. Only the first inner exception of
        /// the flattened error is checked.
        /// </summary>
        private Task<IGitHubApiCredentials> GetGithubCredentials(CancellationTokenSource cancellationTokenSource)
        {
            return this.TryGetGithubCredentials(cancellationTokenSource).ContinueOnDefaultSchedulerWith(
                    githubTask =>
                    {
                        if (githubTask.IsFaulted)
                        {
                            AggregateException aggregateException = githubTask.Exception.Flatten();

                            GitHubRequestException ghre = aggregateException.InnerException as GitHubRequestException;
                            if (ghre != null)
                            {
                                HttpResponseMessage message = ghre.HttpResponseMessage;
                                if (message.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    return this.GetGithubCredentials(cancellationTokenSource);
                                }
                            }
                        }

                        // Successful, cancelled and other faulted results pass through unchanged.
                        return githubTask;
                    },
                    cancellationTokenSource.Token).Unwrap();
        }

        private Task<IGitHubApiCredentials> TryGetGithubCredentials(CancellationTokenSource cancellationTokenSource)
        {
            // Credentials are stored under the GitHub API address.
            CredentialStoreSettings credentialStoreSettings = CredentialStoreSettings.CreateDefaultSettings("https://api.github.com");
            credentialStoreSettings.PromptForSavedPasswods = this.requireCredentials;

            return CredentialStoreService.GetCredentialsAsync(credentialStoreSettings)
                .ContinueOnDefaultSchedulerWith(credentialTask =>
                    {
                        // Cancels first so the throw ends the continuation as cancelled rather
                        // than faulted. GetGithubCredentials therefore does not retry it.
                        if (!credentialTask.HasCompletedSuccessfully())
                        {
                            cancellationTokenSource.Cancel();
                            cancellationTokenSource.Token.ThrowIfCancellationRequested();
                        }

                        ICredentialToken credentialToken = credentialTask.Result;

                        return this.GetGithubCredentialsCore(credentialToken)
                            .ContinueOnDefaultSchedulerWith(
                                githubTask =>
                                {
                                    // Confirms the credentials with the store only when GitHub
                                    // accepts them; rejected ones are discarded. The token is
                                    // disposed in both cases.
                                    if (githubTask.HasCompletedSuccessfully())
                                    {
                                        // Accepted credentials mean saved passwords may be used
                                        // without prompting next time.
                                        this.requireCredentials = false;
                                        credentialToken.Confirm();
                                    }
                                    else
                                    {
                                        credentialToken.Discard();
                                    }

                                    credentialToken.Dispose();
                                    return githubTask;
                                },
                                cancellationTokenSource.Token).Unwrap();
                    },
                    cancellationTokenSource.Token).Unwrap();
        }

        private Task<IGitHubApiCredentials> GetGithubCredentialsCore(ICredentialToken credentialToken)
        {
            IGitHubApiCredentials githubApiCredentials = CreateGithubCredentials(credentialToken);
            var github = new GitHub(this.HttpClientFactory.CreateHttpClient(), githubApiCredentials);

            // The username and password are used only to find or create the authorization marked
            // with WelmelinAuthorizationNote. The credentials returned carry its token when one is
            // available.
            return this.GetGithubAuthorization(github).ContinueOnDefaultSchedulerWith(
                    t =>
                    {
                        // No tagged authorization exists yet, so one is created with full
                        // permission scopes and its token becomes the credential.
                        if (t.Result == null)
                        {
                            return github.Authorization.CreateAuthorizationAsync(AuthorizationApi.FullPermissionScopes, WelmelinAuthorizationNote).ContinueOnDefaultSchedulerWith(task => CreateGithubCredentials(task.Result.Token));
                        }

                        // If the tagged authorization comes back without a token, the username and
                        // password credentials are kept.
                        if (!string.IsNullOrEmpty(t.Result.Token))
                        {
                            githubApiCredentials = CreateGithubCredentials(t.Result.Token);
                        }

                        // Wraps the chosen credentials in a completed task so both branches return
                        // Task<IGitHubApiCredentials> for Unwrap.
                        return TaskCompletionSource.New(githubApiCredentials);
                    }).Unwrap();
        }

        /// <summary>
        /// Builds basic credentials from the stored username and password.
        /// </summary>
        private static IGitHubApiCredentials CreateGithubCredentials(ICredentialToken credentialToken)
        {
            var credentials = new GitHubApiCredentials()
            {
                Username = credentialToken.Credentials.UserName,
                Password = credentialToken.Credentials.Password
            };

            return credentials;
        }

        /// <summary>
        /// Builds credentials that carry only a token.
        /// </summary>
        private static IGitHubApiCredentials CreateGithubCredentials(string credentialToken)
        {
            var credentials = new GitHubApiCredentials()
            {
                Token = credentialToken
            };

            return credentials;
        }
    }
}
