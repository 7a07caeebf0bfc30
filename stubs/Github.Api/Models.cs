// Stand-in for Github.Api.Models: the GitHub REST API's user, organization, repository and authorization records,
// with the fields the version control module reads.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Github.Api.Models
{
    public class User
    {
        [JsonProperty("login")]
        public string Login { get; set; }
    }

    public class Organization
    {
        [JsonProperty("login")]
        public string Login { get; set; }
    }

    public class Repository
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("full_name")]
        public string FullName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("clone_url")]
        public string CloneUrl { get; set; }
    }

    public class CreateRepositoryInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("private")]
        public bool Private { get; set; }
    }

    public class Authorization
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }
    }

    public class SearchResult<T>
    {
        [JsonProperty("total_count")]
        public int TotalCount { get; set; }

        [JsonProperty("items")]
        public IEnumerable<T> Items { get; set; }
    }
}
