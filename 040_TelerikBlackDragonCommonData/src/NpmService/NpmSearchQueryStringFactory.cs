/*
 * Builds npm search query URLs from a name filter, a paging window and a sort order. A blank
 * filter selects the unfiltered template, and the sort suffix is appended last in both templates.
 */
namespace Telerik.BlackDragon.Common.Data.NpmService {
    public static class NpmSearchQueryStringFactory {

        private const string NpmSearchWithFilterEndpoint = "http://npmsearch.com/query?fields=name,license,description," +
                                                               "author,modified,homepage,version,rating" +
                                                               "&q=name:\"{0}\"&start={1}&size={2}{3}";

        private const string NpmSearchNoFilterEndpoint = "http://npmsearch.com/query?fields=name,license,description,author" +
                                                         ",modified,homepage,version,rating" +
                                                         "&start={0}&size={1}{2}";

        public static string CreateQueryString(string nameFilter, int startIndex, int maxCount, SortOrder sortOrder) {
            string sortOrderString = GetSortOrderString(sortOrder);

            // Null, empty or whitespace-only filters return unfiltered results. For example ("",
            // 40, 20, RatingAscending) ends in "&start=40&size=20&sort=rating".
            if (string.IsNullOrWhiteSpace(nameFilter)) {
                return string.Format(NpmSearchNoFilterEndpoint, startIndex, maxCount, sortOrderString);
            } else {
                return string.Format(NpmSearchWithFilterEndpoint, nameFilter, startIndex, maxCount, sortOrderString);
            }
        }

        /// <summary>
        /// Any sort order other than the two rating values adds no sort parameter, leaving the
        /// service's default ordering.
        /// </summary>
        private static string GetSortOrderString(SortOrder sortOrder) {
            switch (sortOrder) {
                case SortOrder.RatingDescending:
                    return "&sort=rating+desc";
                case SortOrder.RatingAscending:
                    return "&sort=rating";
                default:
                    return string.Empty;
            }
        }
    }
}
