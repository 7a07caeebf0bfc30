/*
 * A mandatory upgrade that moves project settings from the MSBuild project file into a JSON
 * project file, offered only while the directory has no JSON file. Before the solution closes, it
 * copies the evaluated properties that the framework's validation schema knows, derives Framework,
 * removes duplicate core plugins, saves the file and adds it to the project. After the close, it
 * deletes those schema properties from the MSBuild file, keeping the two identity properties. Both
 * steps resolve the schema from FrameworkVersion.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Extensions;
using Telerik.BlackDragon.Common.Projects;
using Telerik.BlackDragon.Common.Validation;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    using Project = Microsoft.Build.Evaluation.Project;

    [Export(typeof(IProjectUpgrader))]
    public class SolutionToJsonUpgrader : WelmelinProjectUpgraderBase
    {
        /// <summary>
        /// These schema properties stay in the MSBuild file after migration; every other schema
        /// property found there is removed.
        /// </summary>
        private static readonly string[] propertiesNeededInTheIceProjFile = new[]
        {
            "ProjectGuid", "ProjectTypeGuids"
        };

        protected override string Name
        {
            get { return "Upgraded workspaces"; }
        }

        protected override string DocumentationUrl
        {
            get { return "http://docs.example/platform/appbuilder/release-notes/earlier-releases/v1-7#proj"; }
        }

        protected override string Description
        {
            get { return "Welmelin 1.7 has introduced an improved way to store the application files, settings, and data for your app."; }
        }

        public override bool Mandatory
        {
            get { return true; }
        }

        [Import]
        public IJsonProjectFileFactory JsonProjectFileFactory { get; set; }

        /// <summary>
        /// Once the pre-close step has saved the JSON file, this returns false and
        /// GetUpgradeDetails returns null.
        /// </summary>
        protected override bool IsUpgradable(string projectFileName)
        {
            var projectFileDirectory = Path.GetDirectoryName(projectFileName);

            return !this.JsonProjectFileFactory.Exists(projectFileDirectory);
        }

        protected override void PreSolutionCloseUpgradeCore(string projectFileName, IVsHierarchy hierarchy)
        {
            using (var collection = new ProjectCollection())
            {
                var globalProjectCollection = ProjectCollection.GlobalProjectCollection;
                // Loads the project into a private collection, with the global collection's global
                // properties and this collection's default tools version, so the project can be
                // unloaded on its own.
                var project = new Project(projectFileName, globalProjectCollection.GlobalProperties, collection.DefaultToolsVersion, collection);
                var jsonProjectFile = this.JsonProjectFileFactory.Create(project.DirectoryPath);
                var validationSchema = this.GetValidationSchema(project);

                // Copies evaluated values, with property references already expanded. Properties
                // the schema does not know are left out of the JSON file.
                foreach (var projectProperty in project.Properties)
                {
                    if (validationSchema.HasProperty(projectProperty.Name))
                    {
                        jsonProjectFile.SetProperty(projectProperty.Name, projectProperty.EvaluatedValue);
                    }
                }

                // Unload the project so that the file is not locked later when it needs to be removed
                collection.UnloadAllProjects();

                // This must come after the copy loop, because Framework is derived from the
                // ProjectTypeGuids value just copied into the JSON file.
                AddFramework(jsonProjectFile);

                EnsureDistinctPlugins(jsonProjectFile);

                jsonProjectFile.EnsureRequiredProperties();

                jsonProjectFile.Save();

                var projectNode = hierarchy.GetProjectNode<WelmelinProjectNode>();
                projectNode.AddItem(jsonProjectFile.Path);
            }
        }

        protected override void PostSolutionCloseUpgradeCore(string projectFileName)
        {
            using (var collection = new ProjectCollection())
            {
                var globalProjectCollection = ProjectCollection.GlobalProjectCollection;
                // Reloads the file from disk in a private collection, so it can be unloaded again
                // once saved.
                var project = new Project(projectFileName, globalProjectCollection.GlobalProperties, collection.DefaultToolsVersion, collection);
                var validationSchema = this.GetValidationSchema(project);

                // The loop iterates schema names rather than project.Properties, so RemoveProperty
                // does not change the sequence being enumerated. GetProperty returns null for
                // names the project lacks, and those entries are filtered out.
                var properties = validationSchema.PropertyNames.Select(project.GetProperty)
                                                 .Where(property => property != null);
                var propertiesToRemove = properties.Where(property => !propertiesNeededInTheIceProjFile.Contains(property.Name));

                foreach (var property in propertiesToRemove)
                {
                    project.RemoveProperty(property);
                }

                project.Save();
                collection.UnloadAllProjects();
            }
        }

        /// <summary>
        /// Returns null when the project defines no FrameworkVersion. Otherwise it asks the
        /// resolver for the schema keyed by "Cordova-" followed by the evaluated value.
        /// </summary>
        private ISchema GetValidationSchema(Project project)
        {
            ISchema validationSchema = null;

            // It's possible that this project cannot be upgraded due to the framework which we don't support.
            // For example: NativeScript doesn't have a project.json, so the FrameworkVersion property is not here
            var frameworkVersionProperty = project.GetProperty("FrameworkVersion");
            if (frameworkVersionProperty != null)
            {
                validationSchema = this.JsonProjectFileFactory.SchemaResolver.GetSchema("Cordova-" + frameworkVersionProperty.EvaluatedValue);
            }

            return validationSchema;
        }

        private static void AddFramework(IJsonProjectFile jsonProjectFile)
        {
            var projectTypeGuidsProperty = jsonProjectFile.GetProperty("ProjectTypeGuids");
            jsonProjectFile.SetProperty("Framework", FrameworkRecognizer.GetFramework(projectTypeGuidsProperty));
        }

        private static void EnsureDistinctPlugins(IJsonProjectFile jsonProjectFile)
        {
            // Splits on semicolons, drops empty entries, removes duplicates with the default
            // case-sensitive comparison and joins the rest again. For example, "A;B;;A" becomes
            // "A;B", while "a;A" keeps both values. A null or empty value is left unchanged.
            var corePlugins = jsonProjectFile.GetProperty("CorePlugins");
            if (!string.IsNullOrEmpty(corePlugins))
            {
                string[] pluginValues = corePlugins.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                var requiredDefaultPluginValues = pluginValues.Distinct();

                jsonProjectFile.SetProperty("CorePlugins", string.Join(";", requiredDefaultPluginValues));
            }
        }
    }
}
