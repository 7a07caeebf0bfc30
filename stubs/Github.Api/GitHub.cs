// Stand-in for the Github.Api client: GitHub and its API groups as the version control module calls them, each call
// handed on to the Octokit package and sent through the HttpClient it is given (its BaseAddress, when set, replaces
// https://api.github.com/); credentials are a token or a user name and password; a failed call throws
// GitHubRequestException with the answer's status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Github.Api.Core;
using Github.Api.Core.Search;
using Github.Api.Framework;
using Github.Api.Models;
using Octokit;
using Octokit.Internal;

namespace Github.Api.Core
{
    public interface IGitHubApiCredentials
    {
        string Username { get; }

        string Password { get; }

        string Token { get; }
    }

    public class GitHubApiCredentials : IGitHubApiCredentials
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Token { get; set; }
    }

    public enum RepositoryArchiveType
    {
        Zip,
        Tarball
    }

    public static class SearchApiHelper
    {
        /// <summary>
        /// A search query matching any of the keywords and none of the excluded words.
        /// </summary>
        public static string CreateQuery(IEnumerable<string> keywords, IEnumerable<string> excludedWords)
        {
            var query = string.Join(" OR ", keywords);
            var exclusions = string.Join(" ", excludedWords.Select(word => "NOT " + word));
            return string.IsNullOrEmpty(exclusions) ? query : query + " " + exclusions;
        }
    }

    public class AuthorizationApi
    {
        public static readonly string[] FullPermissionScopes = { "repo", "user", "admin:org", "delete_repo" };

        private readonly GitHub github;

        internal AuthorizationApi(GitHub github)
        {
            this.github = github;
        }

        /// <summary>
        /// The user's authorizations; GitHub gives an existing authorization's token only when it is created.
        /// </summary>
        public Task<IEnumerable<Models.Authorization>> GetAuthorizationsAsync()
        {
            return this.github.Call(async client => (await client.Authorization.GetAll().ConfigureAwait(false)).Select(authorization => new Models.Authorization { Note = authorization.Note }));
        }

        public Task<Models.Authorization> CreateAuthorizationAsync(IEnumerable<string> scopes, string note)
        {
            return this.github.Call(async client =>
            {
                var authorization = await client.Authorization.Create(new NewAuthorization(note, scopes)).ConfigureAwait(false);
                return new Models.Authorization { Note = authorization.Note, Token = authorization.Token };
            });
        }
    }

    public class UsersApi
    {
        private readonly GitHub github;

        internal UsersApi(GitHub github)
        {
            this.github = github;
        }

        public Task<Models.User> GetAuthenticatedUser()
        {
            return this.github.Call(async client => GitHub.ToUser(await client.User.Current().ConfigureAwait(false)));
        }

        public Task<Models.User> GetUser(string login)
        {
            return this.github.Call(async client => GitHub.ToUser(await client.User.Get(login).ConfigureAwait(false)));
        }

        public Task<IEnumerable<Models.User>> SearchUser(string userName)
        {
            return this.github.Call(async client => (await client.Search.SearchUsers(new SearchUsersRequest(userName)).ConfigureAwait(false)).Items.Select(GitHub.ToUser));
        }
    }

    public class OrganizationsApi
    {
        private readonly GitHub github;

        internal OrganizationsApi(GitHub github)
        {
            this.github = github;
        }

        public Task<IEnumerable<Models.Organization>> GetOrganizationsAsync()
        {
            return this.github.Call(async client => (await client.Organization.GetAllForCurrent().ConfigureAwait(false)).Select(organization => new Models.Organization { Login = organization.Login }));
        }
    }

    public class RepositoriesApi
    {
        private readonly GitHub github;

        internal RepositoriesApi(GitHub github)
        {
            this.github = github;
        }

        public Task<IEnumerable<Models.Repository>> GetRepositoriesAsync()
        {
            return this.github.Call(async client => (await client.Repository.GetAllForCurrent().ConfigureAwait(false)).Select(GitHub.ToRepository));
        }

        /// <summary>
        /// The first page, of <paramref name="perPage"/> repositories, of the organization's.
        /// </summary>
        public Task<IEnumerable<Models.Repository>> GetOrganizationRepositoriesAsync(string organizationName, int perPage)
        {
            var options = new ApiOptions { PageSize = perPage, PageCount = 1 };
            return this.github.Call(async client => (await client.Repository.GetAllForOrg(organizationName, options).ConfigureAwait(false)).Select(GitHub.ToRepository));
        }

        public Task<Models.Repository> CreateOrganizationRepository(string organizationName, CreateRepositoryInfo repositoryInfo)
        {
            return this.github.Call(async client => GitHub.ToRepository(await client.Repository.Create(organizationName, ToNewRepository(repositoryInfo)).ConfigureAwait(false)));
        }

        public Task<Models.Repository> CreateUserRepository(CreateRepositoryInfo repositoryInfo)
        {
            return this.github.Call(async client => GitHub.ToRepository(await client.Repository.Create(ToNewRepository(repositoryInfo)).ConfigureAwait(false)));
        }

        public Task<IEnumerable<Models.User>> GetCollaborators(string owner, string repositoryName)
        {
            return this.github.Call(async client => (await client.Repository.Collaborator.GetAll(owner, repositoryName).ConfigureAwait(false)).Select(collaborator => new Models.User { Login = collaborator.Login }));
        }

        public Task AddCollaborator(string owner, string repositoryName, string userName)
        {
            return this.github.Call(client => client.Repository.Collaborator.Add(owner, repositoryName, userName));
        }

        public Task RemoveCollaborator(string owner, string repositoryName, string userName)
        {
            return this.github.Call(client => client.Repository.Collaborator.Delete(owner, repositoryName, userName));
        }

        /// <summary>
        /// The repository's default branch as a zip or tar archive.
        /// </summary>
        public Task<Stream> GetRepositoryArchiveAsync(string repositoryFullName, RepositoryArchiveType archiveType)
        {
            var names = repositoryFullName.Split('/');
            var format = archiveType == RepositoryArchiveType.Zip ? ArchiveFormat.Zipball : ArchiveFormat.Tarball;
            return this.github.Call<Stream>(async client => new MemoryStream(await client.Repository.Content.GetArchive(names[0], names[1], format).ConfigureAwait(false)));
        }

        private static NewRepository ToNewRepository(CreateRepositoryInfo repositoryInfo)
        {
            return new NewRepository(repositoryInfo.Name) { Description = repositoryInfo.Description, Private = repositoryInfo.Private };
        }
    }

    namespace Search
    {
        /// <summary>
        /// Where the search words must stand.
        /// </summary>
        public enum SearchTargetType
        {
            Name,
            Description,
            Readme
        }

        public class SearchApi
        {
            private readonly GitHub github;

            internal SearchApi(GitHub github)
            {
                this.github = github;
            }

            /// <summary>
            /// The first page, of <paramref name="perPage"/> repositories, that have the query in their target,
            /// within the organization when one is named.
            /// </summary>
            public Task<Models.SearchResult<Models.Repository>> FindRepositories(string query, string organizationName, SearchTargetType target, int perPage)
            {
                var term = string.Format("{0} in:{1}", query, target.ToString().ToLowerInvariant());
                if (!string.IsNullOrEmpty(organizationName))
                {
                    term += " org:" + organizationName;
                }

                var request = new SearchRepositoriesRequest(term) { PerPage = perPage };

                return this.github.Call(async client => new Models.SearchResult<Models.Repository> { Items = (await client.Search.SearchRepo(request).ConfigureAwait(false)).Items.Select(GitHub.ToRepository) });
            }
        }
    }
}

namespace Github.Api.Framework
{
    public class GitHubRequestException : Exception
    {
        public GitHubRequestException(HttpResponseMessage httpResponseMessage, string message)
            : base(message)
        {
            this.HttpResponseMessage = httpResponseMessage;
        }

        public HttpResponseMessage HttpResponseMessage { get; private set; }
    }
}

namespace Github.Api
{
    public class GitHub
    {
        private readonly GitHubClient client;

        public GitHub(HttpClient client)
            : this(client, null)
        {
        }

        public GitHub(HttpClient client, IGitHubApiCredentials credentials)
        {
            var connection = new Connection(new ProductHeaderValue("Github.Api"), client.BaseAddress ?? GitHubClient.GitHubApiUrl, new InMemoryCredentialStore(Credentials.Anonymous), new GivenHttpClient(client), new SimpleJsonSerializer());
            this.client = new GitHubClient(connection);
            this.UpdateCrentials(credentials);
            this.Users = new UsersApi(this);
            this.Organizations = new OrganizationsApi(this);
            this.Repositories = new RepositoriesApi(this);
            this.Search = new SearchApi(this);
            this.Authorization = new AuthorizationApi(this);
        }

        public UsersApi Users { get; private set; }

        public OrganizationsApi Organizations { get; private set; }

        public RepositoriesApi Repositories { get; private set; }

        public SearchApi Search { get; private set; }

        public AuthorizationApi Authorization { get; private set; }

        /// <summary>
        /// Later calls go with the token, else with the user name and password, else anonymously.
        /// </summary>
        public void UpdateCrentials(IGitHubApiCredentials credentials)
        {
            this.client.Credentials = credentials == null ? Credentials.Anonymous
                : !string.IsNullOrEmpty(credentials.Token) ? new Credentials(credentials.Token)
                : !string.IsNullOrEmpty(credentials.Username) ? new Credentials(credentials.Username, credentials.Password)
                : Credentials.Anonymous;
        }

        internal static Models.User ToUser(Octokit.User user)
        {
            return new Models.User { Login = user.Login };
        }

        internal static Models.Repository ToRepository(Octokit.Repository repository)
        {
            return new Models.Repository { Name = repository.Name, FullName = repository.FullName, Description = repository.Description, CloneUrl = repository.CloneUrl };
        }

        internal Task Call(Func<GitHubClient, Task> call)
        {
            return this.Call(async client =>
            {
                await call(client).ConfigureAwait(false);
                return true;
            });
        }

        internal async Task<T> Call<T>(Func<GitHubClient, Task<T>> call)
        {
            try
            {
                return await call(this.client).ConfigureAwait(false);
            }
            catch (ApiException exception)
            {
                // The response built here holds only the status code, with none of the headers,
                // content or request of GitHub's actual answer, so a caller reading
                // HttpResponseMessage gets less than the library's exception carries.
                throw new GitHubRequestException(new HttpResponseMessage(exception.StatusCode), exception.Message);
            }
        }

        /// <summary>
        /// Octokit's requests, sent through the HttpClient the caller made (its handlers, proxy and headers).
        /// </summary>
        private sealed class GivenHttpClient : HttpClientAdapter, IHttpClient
        {
            private readonly HttpClient client;

            public GivenHttpClient(HttpClient client)
                : base(() => new HttpClientHandler())
            {
                this.client = client;
            }

            async Task<IResponse> IHttpClient.Send(IRequest request, CancellationToken cancellationToken, Func<object, object> preprocessResponseBody)
            {
                using (var message = this.BuildRequestMessage(request))
                using (var response = await this.client.SendAsync(message, cancellationToken).ConfigureAwait(false))
                {
                    return await this.BuildResponse(response, preprocessResponseBody).ConfigureAwait(false);
                }
            }
        }
    }
}
