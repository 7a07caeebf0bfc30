/*
 * String identifiers for optional client features, such as tutorials, the getting-started page,
 * feedback, forum, blog and support links, and samples, of the kind carried in
 * IFeatureMetadata.FeatureId.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
    public static class FeatureConstants
    {
        public const string Tutorials = "Tutorials";
        public const string GettingStartedPage = "GettingStartedPage";
        public const string DataNavigator = "DataNavigator";
        public const string SuggestFeature = "SuggestFeature";
        public const string GoToForums = "GoToForums";
        public const string GoToBlogs = "GoToBlogs";
        public const string EngageWithSupport = "EngageWithSupport";
        public const string GetSample = "GetSample";
    }
}
