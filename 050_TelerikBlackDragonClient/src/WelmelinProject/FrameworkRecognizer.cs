using System.Collections.Generic;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    /// <summary>
    /// Tells a project's framework from its project type GUIDs: the first GUID that names a
    /// framework decides; with none, the framework is unknown (null).
    /// </summary>
    public static class FrameworkRecognizer
    {
        private static readonly IDictionary<System.Guid, ProjectFramework> projectTypeFrameworks = new Dictionary<System.Guid, ProjectFramework>
        {
            { ProjectTypeIdentifiers.CordovaProjectTypeGuid, ProjectFramework.Cordova },
            { ProjectTypeIdentifiers.NativeScriptProjectTypeGuid, ProjectFramework.NativeScript }
        };

        public static string GetFramework(string projectTypeGuids)
        {
            foreach (var projectTypeGuid in Utilities.GuidsArrayFromSemicolonDelimitedStringOfGuids(projectTypeGuids))
            {
                ProjectFramework framework;
                if (projectTypeFrameworks.TryGetValue(projectTypeGuid, out framework))
                {
                    return framework.ToString();
                }
            }

            return null;
        }
    }
}
