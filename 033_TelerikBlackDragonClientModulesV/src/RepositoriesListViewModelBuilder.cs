/*
 * Builds the Hybrid, Native and Website sample-application lists, each pairing a public-repository
 * load request with categories whose filters test a repository's name prefix and whole words in
 * its description. The filters overlap or leave gaps: a Cordova repository whose description holds
 * both demo and core passes both the Demos and Core APIs filters.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    using System.Text.RegularExpressions;
    using Github.Api.Core;
    using Github.Api.Models;

    public static class RepositoriesListViewModelBuilder
    {
        /// <summary>
        /// Matches the word as a whole token separated by whitespace, ignoring case, so "demos" or
        /// "demo," do not match. A null description counts as empty.
        /// </summary>
        private static readonly Regex demoRepoRegex = new Regex(@"(?i)(^|\s)demo($|\s)");
        /// <summary>
        /// Same whole-word rule as demoRepoRegex, for core and chrome.
        /// </summary>
        private static readonly Regex coreRepoRegex = new Regex(@"(?i)(^|\s)core($|\s)");
        private static readonly Regex chromeRepoRegex = new Regex(@"(?i)(^|\s)chrome($|\s)");
        /// <summary>
        /// Passed to SearchApiHelper.CreateQuery together with the Cordova prefix keyword.
        /// </summary>
        private static readonly string[] cordovaExcludeResultsWords = { "mobilewebsite", "nativescript", "deprecated" };

        public static RepositoriesListViewModel CreateCordovaSampleAppsList()
        {
            var demos = new RepositoriesCategory
            {
                Title = "Demos",
                Filter = r => demoRepoRegex.IsMatch(r.Description ?? string.Empty) && r.Name.StartsWithOrdinalIgnoreCase(Constants.CordovaSampleRepositoryPrefix)
            };

            var core = new RepositoriesCategory
            {
                Title = "Core APIs",
                Filter = r => coreRepoRegex.IsMatch(r.Description ?? string.Empty) && r.Name.StartsWithOrdinalIgnoreCase(Constants.CordovaSampleRepositoryPrefix)
            };

            // A repository passes here only with the prefix and none of the three words, so one
            // whose description contains chrome but neither demo nor core passes no Hybrid filter.
            var advanced = new RepositoriesCategory
            {
                Title = "Advanced APIs",
                Filter = r => !demoRepoRegex.IsMatch(r.Description ?? string.Empty) && !coreRepoRegex.IsMatch(r.Description ?? string.Empty) && !chromeRepoRegex.IsMatch(r.Description ?? string.Empty)
                                && r.Name.StartsWithOrdinalIgnoreCase(Constants.CordovaSampleRepositoryPrefix)
            };

            var categories = new[] { demos, core, advanced };

            var keywords = new[] { Constants.CordovaSampleRepositoryPrefix };

            // Only the Cordova list builds its query through SearchApiHelper; the other two hand
            // their prefix straight to the request.
            var beginsWithAny = SearchApiHelper.CreateQuery(keywords, cordovaExcludeResultsWords);

            var request = new PublicReposForOrganizationLoadRequest(beginsWithAny, "Welmelin");

            return new RepositoriesListViewModel("Hybrid", request, categories);
        }

        public static RepositoriesListViewModel CreateNativeScriptSampleAppsList()
        {
            var demos = new RepositoriesCategory
            {
                Title = "Demos",
                Filter = r => demoRepoRegex.IsMatch(r.Description ?? string.Empty) && r.Name.StartsWithOrdinalIgnoreCase(Constants.NativeScriptSampleRepositoryPrefix)
            };

            // With no core category, every prefixed repository not tagged demo lands here, so the
            // two Native filters split the prefixed repositories between them.
            var advanced = new RepositoriesCategory
            {
                Title = "Advanced APIs",
                Filter = r => !demoRepoRegex.IsMatch(r.Description ?? string.Empty) && r.Name.StartsWithOrdinalIgnoreCase(Constants.NativeScriptSampleRepositoryPrefix)
            };

            var categories = new[] { demos, advanced };

            var request = new PublicReposForOrganizationLoadRequest(Constants.NativeScriptSampleRepositoryPrefix, "Welmelin");

            return new RepositoriesListViewModel("Native", request, categories);
        }

        public static RepositoriesListViewModel CreateMobileWebsiteSampleAppsList()
        {
            var demos = new RepositoriesCategory
            {
                Title = "Demos",
                Filter = r => demoRepoRegex.IsMatch(r.Description ?? string.Empty) && r.Name.StartsWithOrdinalIgnoreCase(Constants.MobileWebsiteSampleRepositoryPrefix)
            };

            // Demos is the only category, so a mobile website sample whose description lacks the
            // word demo passes no filter.
            var categories = new[] { demos };

            var request = new PublicReposForOrganizationLoadRequest(Constants.MobileWebsiteSampleRepositoryPrefix, "Welmelin");

            return new RepositoriesListViewModel("Website", request, categories);
        }
    }
}
