using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    public interface INpmRegistryEntry
    {
        string Name { get; set; }
        string Description { get; set; }
        string HomePage { get; set; }
        Repository Repository { get; set; }
    }

    public enum SortOrder
    {
        Default,
        RatingAscending,
        RatingDescending,

        /// <summary>
        /// The most popular first, that is the highest rated.
        /// </summary>
        Popularity = RatingDescending,

        /// <summary>
        /// The most relevant first, the search's own order.
        /// </summary>
        RelevanceDesc = Default
    }
}
