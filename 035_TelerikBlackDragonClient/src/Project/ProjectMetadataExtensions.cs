/*
 * Reads and writes project settings kept as string properties in project metadata: configurations,
 * name, type GUIDs, framework and version, and installed plugins. Plugins are stored per
 * configuration as one property of identifiers joined by semicolons. A null configuration is
 * passed through to the metadata like any other. Identifiers containing an at sign carry a version
 * and count as marketplace plugins; the rest count as core or integrated plugins. Install and
 * uninstall read the list, change it and write it back.
 */
using Telerik.BlackDragon.Common;
using System.Linq;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.SemVer;
using Telerik.BlackDragon.Common.Data.CordovaService;
using Telerik.BlackDragon.Common.IO;
using System;

namespace Telerik.BlackDragon.Client.Project
{
    public static class ProjectMetadataExtensions
    {
        /// <summary>
        /// A fallback map from project type GUID to framework. GetFramework uses it when the
        /// Framework property does not parse.
        /// </summary>
        private static readonly IDictionary<Guid, ProjectFramework> projectTypeFrameworks =
            new Dictionary<Guid, ProjectFramework>
            {
                { ProjectTypeIdentifiers.CordovaProjectTypeGuid, ProjectFramework.Cordova },
                { ProjectTypeIdentifiers.NativeScriptProjectTypeGuid, ProjectFramework.NativeScript }
            };

        private const string PluginIdentifierVersionPrefix = "@";

        public static bool HasCustomConfigurations(this IProjectMetadata projectMetadata)
        {
            // True if any listed configuration is not a standard build configuration name,
            // compared ignoring case. An empty list gives false.
            return projectMetadata.Configurations.Any(configuration => !BuildConfigurationConstants.Configurations.Contains(configuration, StringComparer.OrdinalIgnoreCase));
        }

        public static bool IsValidConfiguration(this IProjectMetadata projectMetadata, string configuration)
        {
            // The standard names are used when the project lists none, so a standard name is still
            // valid then.
            var validConfigurations = projectMetadata.GetConfigurations();
            return validConfigurations.Contains(configuration, StringComparer.OrdinalIgnoreCase);
        }

        public static string FirstConfigurationOrDefault(this IProjectMetadata projectMetadata, string defaultConfiguration = null)
        {
            // Returns null when no configurations are listed and no default is given.
            return projectMetadata.Configurations.FirstOrDefault() ?? defaultConfiguration;
        }

        public static IEnumerable<string> GetConfigurations(this IProjectMetadata projectMetadata)
        {
            if (projectMetadata.Configurations.Any())
            {
                return projectMetadata.Configurations;
            }

            return BuildConfigurationConstants.Configurations;
        }

        public static IEnumerable<string> GetAllConfigurations(this IProjectMetadata projectMetadata)
        {
            var configurations = projectMetadata.GetConfigurations();
            // Null is prepended so callers also query with no configuration. For example, Debug
            // and Release give null, Debug, Release.
            return new string[] {null}.Concat(configurations);
        }

        public static string GetProjectName(this IProjectMetadata projectMetadata)
        {
            return projectMetadata.GetProperty("ProjectName");
        }

        public static void SetProjectName(this IProjectMetadata projectMetadata, string projectName)
        {
            projectMetadata.SetProperty("ProjectName", projectName);
        }

        public static IEnumerable<Guid> GetProjectTypeGuids(this IProjectMetadata projectMetadata)
        {
            var projectTypeGuidsValue = projectMetadata.GetProperty("ProjectTypeGuids");

            if (string.IsNullOrEmpty(projectTypeGuidsValue))
            {
				return Enumerable.Empty<Guid>();
            }

            var projectTypeGuids = projectTypeGuidsValue.Split(';');
            // Each part must parse as a GUID or Guid.Parse throws. ToArray parses all parts right
            // away.
            return projectTypeGuids.Select(Guid.Parse).ToArray();
        }

        public static ProjectFramework GetFramework(this IProjectMetadata metadata)
        {
            var frameworkAsString = metadata.GetProperty("Framework");
            ProjectFramework projectFramework;

            // An explicit Framework value that Enum.TryParse accepts wins. Without ignoreCase, a
            // name must match the enum's casing.
            if (Enum.TryParse(frameworkAsString, out projectFramework))
            {
                return projectFramework;
            }

            var projectTypeGuids = metadata.GetProjectTypeGuids();

            // Otherwise the first stored type GUID that appears in the map decides.
            foreach (var projectTypeGuid in projectTypeGuids)
            {
                if (projectTypeFrameworks.TryGetValue(projectTypeGuid, out projectFramework))
                {
                    return projectFramework;
                }
            }

            throw new NotSupportedException("Framework not supported.");
        }

        public static string GetProjectFramework(this IProjectMetadata projectMetadata)
        {
            return projectMetadata.GetProperty("Framework");
        }

        public static Version GetFrameworkVersion(this IProjectMetadata metadata)
        {
            // A non-empty TemplateAppName is parsed by the Cordova version helper. Otherwise the
            // FrameworkVersion property goes to the Version constructor.
            var frameworkVersion = metadata.GetProperty("TemplateAppName");
            if (string.IsNullOrEmpty(frameworkVersion))
            {
                var frameworkVersionProperty = metadata.GetProperty("FrameworkVersion");
                return new Version(frameworkVersionProperty);
            }

            var version = CordovaVersionHelper.FromVersionString(frameworkVersion);
            return version;
        }

        public static IEnumerable<string> GetInstalledCoreAndIntegratedPlugins(this IProjectMetadata projectMetadata)
        {
            // Plugins from all configurations are kept only if they have no version part.
            return projectMetadata
                .GetInstalledPluginsForAllConfigurations()
                .Where(item => !IsMarketplacePlugin(item))
                .ToArray();
        }

        public static IDictionary<string, string> GetInstalledMarketplacePlugins(this IProjectMetadata projectMetadata)
        {
            return projectMetadata
                .GetInstalledPluginsForAllConfigurations()
                .Where(IsMarketplacePlugin)
                .Select(item =>
            {
                var splitItem = item.Split(new[] { PluginIdentifierVersionPrefix }, StringSplitOptions.RemoveEmptyEntries);
                return new KeyValuePair<string, string>(splitItem[0], splitItem[1]);
            })
                .OrderByDescending(x => x.Value.ToSemVer())
                .DistinctBy(x => x.Key)
                .ToDictionary(x => x.Key, x => x.Value);
        }

        public static bool IsPluginInstalled(this IProjectMetadata projectMetadata, string pluginIdentifier, string buildConfiguration = null)
        {
            var plugins = projectMetadata.GetInstalledPlugins(buildConfiguration);
            // Only the given configuration is checked, and the set ignores case.
            return plugins.Contains(pluginIdentifier);
        }

        public static void InstallPlugin(this IProjectMetadata projectMetadata, string pluginIdentifier, string buildConfiguration = null)
        {
            var plugins = projectMetadata.GetInstalledPlugins(buildConfiguration);
            // Adding an identifier that is already present leaves the set unchanged. The whole
            // list is then written back sorted.
            plugins.Add(pluginIdentifier);
            projectMetadata.SetInstalledPlugins(plugins, buildConfiguration);
        }

        public static void UninstallPlugin(this IProjectMetadata projectMetadata, string pluginIdentifier, string buildConfiguration = null)
        {
            var plugins = projectMetadata.GetInstalledPlugins(buildConfiguration);
            // Removing an absent identifier changes nothing. Matching ignores case.
            plugins.Remove(pluginIdentifier);
            projectMetadata.SetInstalledPlugins(plugins, buildConfiguration);
        }

        public static ISet<string> GetInstalledPluginsForAllConfigurations(this IProjectMetadata projectMetadata)
        {
            // Merges the lists of the null configuration and every configuration. The result uses
            // the default comparer, so identifiers that differ only in case both stay.
            var installedPlugins = projectMetadata
                .GetAllConfigurations()
                .Select(projectMetadata.GetInstalledPlugins)
                .SelectMany(item => item)
                .Distinct();

            return new SortedSet<string>(installedPlugins);
        }

        public static ISet<string> GetInstalledPlugins(this IProjectMetadata projectMetadata, string buildConfiguration = null)
        {
            var installedPlugins = Enumerable.Empty<string>();

            // A null value gives an empty set. So does an empty string, because empty entries are
            // removed.
            var installedPluginsValue = projectMetadata.GetProperty("CorePlugins", buildConfiguration);
            if (installedPluginsValue != null)
            {
                installedPlugins = installedPluginsValue
                    .Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                    .Select(pluginIdentifier => pluginIdentifier.Replace("org.apache.cordova.core", "org.apache.cordova"));
            }

            return new SortedSet<string>(installedPlugins, StringComparer.OrdinalIgnoreCase);
        }

        public static void SetInstalledPlugins(
            this IProjectMetadata projectMetadata,
            IEnumerable<string> pluginIdentifiers,
            string buildConfiguration = null)
        {
            // Sorting while ignoring case also drops duplicates that differ only in case. For
            // example, B and a are stored as a;B.
            var sortedInstalledPlugins = new SortedSet<string>(pluginIdentifiers, StringComparer.OrdinalIgnoreCase);
            var propertyValue = string.Join(";", sortedInstalledPlugins);

            projectMetadata.SetProperty("CorePlugins", propertyValue, buildConfiguration);
        }

        public static void ResetInstalledPlugins(this IProjectMetadata projectMetadata)
        {
            projectMetadata.RemoveProperty("CorePlugins");
        }

        private static bool IsMarketplacePlugin(string plugin)
        {
            return plugin.Contains(PluginIdentifierVersionPrefix);
        }
    }
}
