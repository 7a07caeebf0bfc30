/*
 * Maps each configuration item template name to the App_Resources platform folder it belongs in.
 * It decides whether a project node is such a folder by checking, ignoring case, whether the
 * node's URL ends with that path. The table is filled once in the static constructor and only read
 * afterwards. One overload accepts a node in any mapped folder; the other checks the node against
 * the folder for a single template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.Configuration
{
    public class ConfigurationTemplateHelper
    {
        /// <summary>
        /// Several names may share one folder; for example, both iOS templates map to
        /// App_Resources\iOS\. Keys must be unique, or Add makes the static constructor throw.
        /// </summary>
        private static readonly Dictionary<string, string> templateNamesToNodePaths = new Dictionary<string, string>();
        private static readonly string androidXmlAppResourcesPath;
        private static readonly string androidAppResourcesPath;
        private static readonly string iOSAppResourcesPath;
        private static readonly string wP8AppResourcesPath;

        private static string GetPlatformConfigurationPath(string platformRelativePath)
        {
            // The trailing separator is kept, so the result ends in a backslash, for example
            // App_Resources\Android\xml\; a node URL matches only if it ends the same way.
            return Path.Combine("App_Resources", platformRelativePath);
        }

        static ConfigurationTemplateHelper()
        {
            androidXmlAppResourcesPath = GetPlatformConfigurationPath(@"Android\xml\");
            androidAppResourcesPath = GetPlatformConfigurationPath(@"Android\");
            iOSAppResourcesPath = GetPlatformConfigurationPath(@"iOS\");
            wP8AppResourcesPath = GetPlatformConfigurationPath(@"WP8\");

            templateNamesToNodePaths.Add("Android Config.xml file", androidXmlAppResourcesPath);
            templateNamesToNodePaths.Add("AndroidManifest configuration file", androidAppResourcesPath);
            templateNamesToNodePaths.Add("iOS config.xml configuration file", iOSAppResourcesPath);
            templateNamesToNodePaths.Add("Info.plist configuration file", iOSAppResourcesPath);
            templateNamesToNodePaths.Add("Windows Phone Manifest configuration file", wP8AppResourcesPath);
            templateNamesToNodePaths.Add("Windows Phone Config.xml file", wP8AppResourcesPath);
        }

        public static bool IsApplicable(HierarchyNode node)
        {
            return templateNamesToNodePaths.Values.Any(item => node.Url.EndsWith(item, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsApplicable(string templateName, HierarchyNode node)
        {
            if (node == null)
                return false;

            string requiredPath;
            // A template name with no entry is not limited to any folder.
            if (!templateNamesToNodePaths.TryGetValue(templateName, out requiredPath))
                return true;

            return node.Url.EndsWith(requiredPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
