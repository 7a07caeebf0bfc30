/*
 * Picks the companion app label from a project's framework: NativeScript projects get
 * "NativeScript", and every other framework gets "AppBuilder".
 */
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile
{
    public static class ProjectDependentResources
    {
        public static string GetCompanionAppLabel(IProjectMetadata metadata)
        {
            return GetCompanionAppLabel(metadata.GetFramework());
        }

        public static string GetCompanionAppLabel(ProjectFramework targetFramework)
        {
            switch (targetFramework)
            {
                case ProjectFramework.NativeScript:
                    return "NativeScript";
                default:
                    return "AppBuilder";
            }
        }
    }
}
