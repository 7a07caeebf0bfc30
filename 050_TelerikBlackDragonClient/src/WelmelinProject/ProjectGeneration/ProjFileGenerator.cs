/*
 * Builds an MSBuild project file for a folder described by a JSON project file. When any .ts file
 * exists under the folder, it adds TypeScript imports and a module-kind setting. It then writes
 * general and per-configuration property groups, adds each file under the folder as an item, and
 * imports Build.targets last. Generate saves the result as "<ProjectName>.iceproj" in that folder
 * and returns the path; GetProjFileName reads only the project name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Projects;

namespace Telerik.BlackDragon.Client.WelmelinProject.ProjectGeneration
{
    using Project = Microsoft.Build.Evaluation.Project;

    [Export(typeof(IProjFileGenerator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjFileGenerator : IProjFileGenerator
    {
        private const string AsynchronousModuleDefinitionProperty = "AMD";
        private const string CommonJSProperty = "CommonJS";

        /// <summary>
        /// Maps a project type GUID to a TypeScript module kind. When no listed GUID matches,
        /// callers fall back to AMD.
        /// </summary>
        private static readonly IDictionary<Guid, string> projectGuidToModulesPattern = new Dictionary<Guid, string>
        {
            { ProjectTypeIdentifiers.CordovaProjectTypeGuid, AsynchronousModuleDefinitionProperty },
            { ProjectTypeIdentifiers.NativeScriptProjectTypeGuid, CommonJSProperty },
        };

        [Import]
        public IJsonProjectFileFactory JsonProjectFileFactory { get; set; }

        public string GetProjFileName(string projectHome)
        {
            var jsonProjectFile = this.JsonProjectFileFactory.Load(projectHome, null);
            return jsonProjectFile.GetProperty("ProjectName", null);
        }

        public string Generate(string projectHome)
        {
            var jsonProjectFile = this.JsonProjectFileFactory.Load(projectHome, null);
            // A parameterless Project joins the global project collection, which is why it is
            // unloaded after saving.
            var project = new Project();
            // One .ts file anywhere under the folder, subfolders included, turns on TypeScript
            // support. Any stops the lazy enumeration at the first hit.
            var hasTSFiles = Directory.EnumerateFiles(projectHome, "*.ts", SearchOption.AllDirectories).Any();
            if (hasTSFiles)
            {
                // The TypeScript elements are added while the XML is still empty, so they come
                // before the generated property groups and items.
                GeneraTypeScriptImportsAndProperties(project, jsonProjectFile);
            }

            GenerateProperties(project, jsonProjectFile);
            GenerateItems(project, projectHome);
            GenerateImports(project);

            // For example, ProjectName "MyApp" gives "<projectHome>\MyApp.iceproj".
            var projFilePath = Path.Combine(projectHome, jsonProjectFile.GetProperty("ProjectName", null) + ".iceproj");

            project.ReevaluateIfNecessary();
            project.Save(projFilePath);
            // Unloading stops the global collection from keeping this project after it has been
            // saved.
            ProjectCollection.GlobalProjectCollection.UnloadProject(project);
            return projFilePath;
        }

        private static void GeneraTypeScriptImportsAndProperties(Project project, IJsonProjectFile jsonProjectFile)
        {
            // Each import has an Exists condition, so the project still loads where the TypeScript
            // files are not installed.
            ProjectImportElement defaultTypeScriptImport = project.Xml.AddImport(@"$(MSBuildExtensionsPath32)\Microsoft\VisualStudio\v$(VisualStudioVersion)\TypeScript\Microsoft.TypeScript.Default.props");
            defaultTypeScriptImport.Condition = @"Exists('$(MSBuildExtensionsPath32)\Microsoft\VisualStudio\v$(VisualStudioVersion)\TypeScript\Microsoft.TypeScript.Default.props')";

            ProjectImportElement typeScriptTargets = project.Xml.AddImport(@"$(MSBuildExtensionsPath32)\Microsoft\VisualStudio\v$(VisualStudioVersion)\TypeScript\Microsoft.TypeScript.targets");
            typeScriptTargets.Condition = @"Exists('$(MSBuildExtensionsPath32)\Microsoft\VisualStudio\v$(VisualStudioVersion)\TypeScript\Microsoft.TypeScript.targets')";

            ProjectPropertyGroupElement typeScriptPropertyGroup = project.Xml.CreatePropertyGroupElement();
            // Placing the group right after the Default.props import makes its values override
            // those defaults during evaluation.
            project.Xml.InsertAfterChild(typeScriptPropertyGroup, defaultTypeScriptImport);

            var projectTypeGuidsString = jsonProjectFile.GetProperty("ProjectTypeGuids", null);
            // For example, ProjectTypeGuids containing the NativeScript GUID gives CommonJS, while
            // the Cordova GUID or no known GUID gives AMD.
            typeScriptPropertyGroup.AddProperty("TypeScriptModuleKind", GetTypeScriptToModulesPattern(projectTypeGuidsString));
            typeScriptPropertyGroup.AddProperty("TypeScriptSourceMap", "True");
        }

        private static void GenerateProperties(Project project, IJsonProjectFile jsonProjectFile)
        {
            var projectTypeGuidsString = jsonProjectFile.GetProperty("ProjectTypeGuids", null);

            // First PropertyGroup
            var propertyGroupOne = project.Xml.AddPropertyGroup();
            propertyGroupOne.AddProperty("ProjectGuid", jsonProjectFile.GetProperty("ProjectGuid", null));
            propertyGroupOne.AddProperty("ProjectName", jsonProjectFile.GetProperty("ProjectName", null));
            propertyGroupOne.AddProperty("ProjectTypeGuids", projectTypeGuidsString);
            propertyGroupOne.AddProperty("OutputType", "Library");
            propertyGroupOne.AddProperty("AppDesignerFolder", "Properties");

            // Second PropertyGroup
            var propertyGroupTwo = project.Xml.AddPropertyGroup();
            var configurations = GetConfigurations(jsonProjectFile);
            var configurationProperty = propertyGroupTwo.AddProperty("Configuration", configurations.First());
            // The first configuration becomes the default and applies only when no Configuration
            // is passed in. With Debug and Release, Debug is the default.
            configurationProperty.Condition = " '$(Configuration)' == '' ";
            var platformProperty = propertyGroupTwo.AddProperty("Platform", "AnyCPU");
            platformProperty.Condition = " '$(Platform)' == '' ";

            // PropertyGroups for each configuration
            foreach (var configuration in configurations)
            {
                var propertyGroup = project.Xml.AddPropertyGroup();
                propertyGroup.Condition = string.Format(" '$(Configuration)' == '{0}' ", configuration);
                // Each configuration gets its own output folder; for example, "Release" gives
                // bin\Release\.
                propertyGroup.AddProperty("OutputPath", string.Format(@"bin\{0}\", configuration));
            }

            // PropertyGroups for configuration platform builds
            foreach (var configuration in configurations)
            {
                var propertyGroup = project.Xml.AddPropertyGroup();
                propertyGroup.Condition = string.Format(" '$(Configuration)|$(Platform)' == '{0}|AnyCPU' ", configuration);
            }
        }

        private static void GenerateItems(Project project, string projectHome)
        {
            // Relative item paths are made by cutting projectHome plus one separator, which
            // requires projectHome to have no trailing separator. For example,
            // "C:\app\www\index.html" with home "C:\app" gives "www\index.html".
            var filePaths = Directory.EnumerateFiles(projectHome, "*", SearchOption.AllDirectories);
            foreach (var filePath in filePaths)
            {
                var itemType = GetFileItemType(filePath);
                project.AddItem(itemType, filePath.Substring(projectHome.Length + 1));
            }
        }

        private static string GetFileItemType(string filePath)
        {
            // The test runs on the full path. So if projectHome itself contains App_Resources, in
            // any letter case, every file becomes a Resource. Other files are typed by
            // ItemTypesHelper.
            if (filePath.Contains("App_Resources", StringComparison.OrdinalIgnoreCase))
            {
                return "Resource";
            }

            return ItemTypesHelper.GetItemType(filePath);
        }

        private static void GenerateImports(Project project)
        {
            // Build.targets is resolved through $(WelmelinTargets), which must be defined when the
            // project is loaded.
            project.Xml.AddImport(@"$(WelmelinTargets)Build.targets");
        }

        private static string GetTypeScriptToModulesPattern(string projectTypeGuidsString)
        {
            // Returns the module kind of the first GUID, in listed order, that the map knows. For
            // example, an unknown GUID followed by the NativeScript GUID gives CommonJS.
            Guid[] projectTypeGuids = Utilities.GuidsArrayFromSemicolonDelimitedStringOfGuids(projectTypeGuidsString);
            string result;
            foreach (Guid guid in projectTypeGuids)
            {
                if (projectGuidToModulesPattern.TryGetValue(guid, out result))
                {
                    return result;
                }
            }

            return AsynchronousModuleDefinitionProperty;
        }

        private static IEnumerable<string> GetConfigurations(IJsonProjectFile jsonProjectFile)
        {
            var textInfo = CultureInfo.InvariantCulture.TextInfo;
            // When the JSON file lists no configurations, the built-in list is used. Names are
            // title-cased in the invariant culture: "debug" becomes "Debug", but an all-capital
            // "RELEASE" stays unchanged. ToArray fixes the values, so First and both loops see the
            // same list.
            var configurations = jsonProjectFile.Configurations.Any() ? jsonProjectFile.Configurations : BuildConfigurationConstants.Configurations;
            return configurations.Select(c => textInfo.ToTitleCase(c)).ToArray();
        }
    }
}
