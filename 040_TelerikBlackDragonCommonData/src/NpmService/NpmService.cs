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
        RatingDescending
    }
}
