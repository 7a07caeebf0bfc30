/*
 * Builds a flat package record from a dynamic JSON object with name, repository_url, stars,
 * description, homepage and keywords fields. Create copies the simple fields and derives the rest
 * through two helpers. The owner is the path segment after the host in the repository URL. Website
 * falls back to the repository URL. Keywords become a string sequence, or an empty one when they
 * can't be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    public class BowerPackageData
    {
        const string UnknownPackageOwner = "N/A";

        const char RepositoryUrlPartsSeparator = '/';

        const int RepositoryOwnerUrlPartIndex = 3;

        public string Name { get; set; }

        public string Owner { get; set; }

        public int Stars { get; set; }

        public IEnumerable<string> Keywords { get; set; }

        public string Description { get; set; }

        public string Website { get; set; }

        public static BowerPackageData Create(dynamic packageRaw)
        {
            var package = new BowerPackageData
            {
                Name = packageRaw.name,
                Owner = GetOwnerFromRepositoryUrl((string)packageRaw.repository_url),
                Stars = packageRaw.stars,
                Description = packageRaw.description,
                Website = string.IsNullOrEmpty((string)packageRaw.homepage) ? packageRaw.repository_url : packageRaw.homepage,
                Keywords = DeserializeKeywords(packageRaw.keywords),
            };
            return package;
        }

        private static IEnumerable<string> DeserializeKeywords(JToken keywords)
    {
      if (!ReferenceEquals(null, keywords))
      {
        try
        {
          if (keywords.Type == JTokenType.Array)
          {
            return keywords.ToObject<IEnumerable<string>>();
          }
          else if (keywords.Type == JTokenType.String)
          {
            // Splits on both space and comma and drops empty pieces, so "a, b c" yields "a", "b",
            // "c".
            return keywords.ToObject<string>().Split(new[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries);
          }
        }
        catch
        {
        }
      }

      // Reached for null, for token types other than array or string, and after a conversion error
      // caught above.
      return Enumerable.Empty<string>();
    }

    /// <summary>
    /// Github is using owner/repo url.
    /// html_url -> owner + '/' + repo (impl of its url)
    /// git_url -> git@github.com: + owner + '/' + repo (it is used for git client)
    /// When we have the full url we can get just the owner.
    /// </summary>
    private static string GetOwnerFromRepositoryUrl(string repositoryUrl)
    {
      string owner = string.Empty;
      if (!string.IsNullOrEmpty(repositoryUrl))
      {
        string[] urlPieces = repositoryUrl.Split(RepositoryUrlPartsSeparator);
        if (urlPieces.Length > RepositoryOwnerUrlPartIndex)
        {
          owner = urlPieces[RepositoryOwnerUrlPartIndex];
        }
      }

      if (string.IsNullOrEmpty(owner))
      {
        return UnknownPackageOwner;
      }

      return owner;
    }
  }
}
