/*
 * Category names for tracked events: publish, live patch, build, and build-and-deploy.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public static class MobileTrackingConstants
    {
        public const string PublishCategory = "Publish";
        public const string LivePatchCategory = "LivePatch";
        public const string BuildCategory = "Build";
        public const string BuildAndDeployCategory = "BuildAndDeploy";
    }
}
