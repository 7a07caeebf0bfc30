// Stand-in for the Github.Api client: GitHub and its API groups, each call one REST request; credentials are a
// token ("token" scheme) or a user name and password (basic); a failed call throws GitHubRequestException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Github.Api.Core;
using Github.Api.Core.Search;
using Github.Api.Framework;
using Github.Api.Models;
using Newtonsoft.Json;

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

        public Task<IEnumerable<Authorization>> GetAuthorizationsAsync()
        {
            return this.github.SendAsync<IEnumerable<Authorization>>(HttpMethod.Get, "authorizations");
        }

        public Task<Authorization> CreateAuthorizationAsync(IEnumerable<string> scopes, string note)
        {
            return this.github.SendAsync<Authorization>(HttpMethod.Post, "authorizations", new { scopes = scopes.ToArray(), note = note });
        }
    }

    public class UsersApi
    {
        private readonly GitHub github;

        internal UsersApi(GitHub github)
        {
            this.github = github;
        }

        public Task<User> GetAuthenticatedUser()
        {
            return this.github.SendAsync<User>(HttpMethod.Get, "user");
        }

        public Task<User> GetUser(string login)
        {
            return this.github.SendAsync<User>(HttpMethod.Get, "users/" + Uri.EscapeDataString(login));
        }

        public async Task<IEnumerable<User>> SearchUser(string userName)
        {
            var result = await this.github.SendAsync<SearchResult<User>>(HttpMethod.Get, "search/users?q=" + Uri.EscapeDataString(userName)).ConfigureAwait(false);
            return result.Items;
        }
    }

    public class OrganizationsApi
    {
        private readonly GitHub github;

        internal OrganizationsApi(GitHub github)
        {
            this.github = github;
        }

        public Task<IEnumerable<Organization>> GetOrganizationsAsync()
        {
            return this.github.SendAsync<IEnumerable<Organization>>(HttpMethod.Get, "user/orgs");
        }
    }

    public class RepositoriesApi
    {
        private readonly GitHub github;

        internal RepositoriesApi(GitHub github)
        {
            this.github = github;
        }

        public Task<IEnumerable<Repository>> GetRepositoriesAsync()
        {
            return this.github.SendAsync<IEnumerable<Repository>>(HttpMethod.Get, "user/repos");
        }

        public Task<IEnumerable<Repository>> GetOrganizationRepositoriesAsync(string organizationName, int perPage)
        {
            return this.github.SendAsync<IEnumerable<Repository>>(HttpMethod.Get, string.Format("orgs/{0}/repos?per_page={1}", Uri.EscapeDataString(organizationName), perPage));
        }

        public Task<Repository> CreateOrganizationRepository(string organizationName, CreateRepositoryInfo repositoryInfo)
        {
            return this.github.SendAsync<Repository>(HttpMethod.Post, string.Format("orgs/{0}/repos", Uri.EscapeDataString(organizationName)), repositoryInfo);
        }

        public Task<Repository> CreateUserRepository(CreateRepositoryInfo repositoryInfo)
        {
            return this.github.SendAsync<Repository>(HttpMethod.Post, "user/repos", repositoryInfo);
        }

        public Task<IEnumerable<User>> GetCollaborators(string owner, string repositoryName)
        {
            return this.github.SendAsync<IEnumerable<User>>(HttpMethod.Get, CollaboratorsPath(owner, repositoryName, null));
        }

        public Task AddCollaborator(string owner, string repositoryName, string userName)
        {
            return this.github.SendAsync<object>(HttpMethod.Put, CollaboratorsPath(owner, repositoryName, userName));
        }

        public Task RemoveCollaborator(string owner, string repositoryName, string userName)
        {
            return this.github.SendAsync<object>(HttpMethod.Delete, CollaboratorsPath(owner, repositoryName, userName));
        }

        /// <summary>
        /// The repository's default branch as a zip or tar archive.
        /// </summary>
        public async Task<Stream> GetRepositoryArchiveAsync(string repositoryFullName, RepositoryArchiveType archiveType)
        {
            var path = string.Format("repos/{0}/{1}", repositoryFullName, archiveType == RepositoryArchiveType.Zip ? "zipball" : "tarball");
            var response = await this.github.SendRawAsync(HttpMethod.Get, path, null).ConfigureAwait(false);
            var archive = new MemoryStream();
            await response.Content.CopyToAsync(archive).ConfigureAwait(false);
            response.Dispose();
            archive.Position = 0;
            return archive;
        }

        private static string CollaboratorsPath(string owner, string repositoryName, string userName)
        {
            var path = string.Format("repos/{0}/{1}/collaborators", Uri.EscapeDataString(owner), Uri.EscapeDataString(repositoryName));
            return userName == null ? path : path + "/" + Uri.EscapeDataString(userName);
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

            public Task<SearchResult<Repository>> FindRepositories(string query, string organizationName, SearchTargetType target, int perPage)
            {
                var q = string.Format("{0} in:{1}", query, target.ToString().ToLowerInvariant());
                if (!string.IsNullOrEmpty(organizationName))
                {
                    q += " org:" + organizationName;
                }

                return this.github.SendAsync<SearchResult<Repository>>(HttpMethod.Get, string.Format("search/repositories?q={0}&per_page={1}", Uri.EscapeDataString(q), perPage));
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
        private static readonly Uri DefaultAddress = new Uri("https://api.github.com/");

        private readonly HttpClient client;
        private IGitHubApiCredentials credentials;

        public GitHub(HttpClient client)
            : this(client, null)
        {
        }

        public GitHub(HttpClient client, IGitHubApiCredentials credentials)
        {
            this.client = client;
            this.credentials = credentials;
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

        public void UpdateCrentials(IGitHubApiCredentials credentials)
        {
            this.credentials = credentials;
        }

        internal async Task<T> SendAsync<T>(HttpMethod method, string path, object body = null)
        {
            using (var response = await this.SendRawAsync(method, path, body).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);
            }
        }

        internal async Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string path, object body)
        {
            var request = new HttpRequestMessage(method, new Uri(this.client.BaseAddress ?? DefaultAddress, path));
            request.Headers.UserAgent.Add(new ProductInfoHeaderValue("Github.Api", "1.0"));
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.github.v3+json"));
            if (this.credentials != null && !string.IsNullOrEmpty(this.credentials.Token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("token", this.credentials.Token);
            }
            else if (this.credentials != null && !string.IsNullOrEmpty(this.credentials.Username))
            {
                var pair = Encoding.UTF8.GetBytes(this.credentials.Username + ":" + this.credentials.Password);
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(pair));
            }

            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            var response = await this.client.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new GitHubRequestException(response, string.Format("GitHub answered {0} {1} to {2} {3}", (int)response.StatusCode, response.ReasonPhrase, method, path));
            }

            return response;
        }
    }
}
