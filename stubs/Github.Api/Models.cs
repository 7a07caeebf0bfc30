// Stand-in for Github.Api.Models: the GitHub user, organization, repository and authorization records, with the
// fields the version control module reads.
using System.Collections.Generic;

namespace Github.Api.Models
{
    public class User
    {
        public string Login { get; set; }
    }

    public class Organization
    {
        public string Login { get; set; }
    }

    public class Repository
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public string Description { get; set; }

        public string CloneUrl { get; set; }
    }

    public class CreateRepositoryInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool Private { get; set; }
    }

    public class Authorization
    {
        public string Token { get; set; }

        public string Note { get; set; }
    }

    public class SearchResult<T>
    {
        public IEnumerable<T> Items { get; set; }
    }
}
