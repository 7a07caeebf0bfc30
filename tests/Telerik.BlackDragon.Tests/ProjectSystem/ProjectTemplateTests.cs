using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Client.Modules.Cordova;
using Telerik.BlackDragon.Client.Modules.Cordova.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.WelmelinProject.CustomNodes;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.Projects;
using Telerik.BlackDragon.Common.Validation.Implementation;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.ProjectSystem
{
    /// <summary>
    /// A new project is made from the package's shipped project template: the project node clones the template into
    /// the new folder, fills the template's placeholders and reads the project's properties from its .abproject through
    /// the shipped schema of the project's framework version. (The node is made the way its factory makes it; the
    /// factories themselves need MSBuild's ProjectCollection.SetGlobalProperty, which Mono's MSBuild lacks, and Mono's
    /// evaluation reads no property or item of the project file and cannot add one, so the node's tree and the
    /// commands that add files, such as the native config-file commands, are not run here.)
    /// </summary>
    [Collection("Process-wide state")]
    public class ProjectTemplateTests : IDisposable
    {
        /// <summary>
        /// The build output of the package, where its templates and schemas ship.
        /// </summary>
        private static readonly string PackageFolder = AppDomain.CurrentDomain.BaseDirectory;

        private static readonly DefaultJsonSchemaResolver Schemas = new DefaultJsonSchemaResolver(new JsonSchemasLoader(Path.Combine(PackageFolder, @"Resources\ProjectFile\Schemas")));

        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Theory]
        [InlineData(typeof(CordovaProjectNode), @"Cordova\CordovaBlank.zip", ProjectFramework.Cordova, "3.7.0")]
        [InlineData(typeof(NativeScriptProjectNode), @"NativeScript\NativeScriptBlank.zip", ProjectFramework.NativeScript, "2.0.0")]
        public void ANewProjectFromTheShippedTemplateReadsItsPropertiesThroughTheSchema(Type nodeType, string template, ProjectFramework framework, string version)
        {
            var project = this.CreateFromTemplate(nodeType, template);

            var metadata = project.Metadata;
            Assert.Equal(framework, metadata.GetFramework());
            Assert.Equal(new Version(version), metadata.GetFrameworkVersion());
            Assert.Equal("My_App", metadata.GetProperty("ProjectName"));
            Assert.Equal("com.example.MyApp", metadata.GetProperty("AppIdentifier"));
            Assert.Equal("My_App", metadata.GetProperty("DisplayName"));
            Assert.NotEqual(Guid.Empty, Guid.Parse(XDocument.Load(project.FileName).Descendants().Single(e => e.Name.LocalName == "ProjectGuid").Value));

            // The iOS page's deployment targets come from the framework's iOS schema.
            Assert.NotEmpty(Schemas.GetSchema("IOS." + framework).GetDeploymentTargets());
        }

        [Fact]
        public void MovingACordovaProjectBelowTheOldestVersionThatMigratesWarns()
        {
            var project = this.CreateFromTemplate(typeof(CordovaProjectNode), @"Cordova\CordovaBlank.zip");

            var warning = Assert.Single(project.GetWarnings(new Version(2, 9, 0)));

            Assert.StartsWith("The version of your project is lower than the minumum version", warning);
            Assert.Empty(project.GetWarnings(new Version(4, 0, 0)));
        }

        /// <summary>
        /// The IDE compiles a project's TypeScript by building it with CompileIfTypeScript set (CompileTypeScriptAsync):
        /// the cloud targets then call CompileTypeScript, which the TypeScript build files installed with the IDE hold and
        /// the project file imports. MSBuild builds the new project as the IDE does, with those files standing in the
        /// extensions folder: they record the module kind that the project gives them.
        /// </summary>
        [Theory]
        [InlineData(typeof(CordovaProjectNode), @"Cordova\CordovaBlank.zip", "AMD")]
        [InlineData(typeof(NativeScriptProjectNode), @"NativeScript\NativeScriptBlank.zip", "CommonJS")]
        public void ANewProjectFromTheShippedTemplateCompilesItsTypeScriptThroughItsTargets(Type nodeType, string template, string moduleKind)
        {
            var project = this.CreateFromTemplate(nodeType, template);
            var extensions = Path.Combine(this.folder, "MSBuild");
            var typeScript = Path.Combine(extensions, "Microsoft", "VisualStudio", "v14.0", "TypeScript");
            Directory.CreateDirectory(typeScript);
            File.WriteAllText(Path.Combine(typeScript, "Microsoft.TypeScript.targets"), @"<Project xmlns=""http://schemas.microsoft.com/developer/msbuild/2003"">
  <Target Name=""CompileTypeScript""><WriteLinesToFile File=""$(MSBuildProjectDirectory)\compiled.txt"" Lines=""$(TypeScriptModuleKind)"" /></Target>
</Project>");

            var start = new ProcessStartInfo("dotnet", $"msbuild \"{project.FileName}\" -nologo -nodeReuse:false -p:CompileIfTypeScript=True -p:ShouldCompileTypeScript=True -p:ProjectConfiguration=Debug -p:VisualStudioVersion=14.0 \"-p:MSBuildExtensionsPath32={extensions}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // The package's targets folder, as the project factory sets it (with its trailing separator).
            start.EnvironmentVariables["WelmelinTargets"] = Path.Combine(PackageFolder, "Targets") + Path.DirectorySeparatorChar;
            using (var msbuild = Process.Start(start))
            {
                var output = msbuild.StandardOutput.ReadToEnd();
                msbuild.WaitForExit();
                Assert.True(msbuild.ExitCode == 0, output);
            }

            Assert.Equal(moduleKind, File.ReadAllText(Path.Combine(Path.GetDirectoryName(project.FileName), "compiled.txt")).Trim());
        }

        private WelmelinProjectNode CreateFromTemplate(Type nodeType, string template)
        {
            var templateFolder = Path.Combine(this.folder, "template");
            ZipFile.ExtractToDirectory(Path.Combine(PackageFolder, @"ProjectTemplates\Telerik\Platform", template), templateFolder);
            var services = new Dictionary<Type, object>
            {
                { typeof(IVirtualNodeProviderService), Answers<IVirtualNodeProviderService>.With(call => new IVirtualNodeProvider[0]) },
                { typeof(IJsonProjectFileFactory), new JsonProjectFileFactory(Schemas) },
                { typeof(ICordovaDevicePlatformsHelper), new CordovaDevicePlatformsHelper() },
                {
                    // The framework data the package ships (its copy of the server's, which is not fetched here).
                    typeof(ICordovaMetadataService), new CordovaMetadataService
                    {
                        FileSystemHelper = new FileSystemHelper(),
                        FrameworkConfigurationComposition = Answers<IFrameworkConfiguration>.With(call =>
                            call.MethodName == "get_JsonLocalPath" ? Path.Combine(PackageFolder, @"Resources\Cordova\Cordova.json") : null),
                    }
                },
            };
            var package = FormatterServices.GetUninitializedObject(typeof(WelmelinProjectNode).Assembly.GetType("Telerik.BlackDragon.Client.SelnoRex", true));
            var project = (WelmelinProjectNode)Activator.CreateInstance(nodeType, package, new ServiceProvider(services));

            var guid = Guid.Empty;
            int canceled;
            project.Load(Path.Combine(templateFolder, "App.iceproj"), Path.Combine(this.folder, "My App"), "My App", (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE, ref guid, out canceled);
            return project;
        }

        private class ServiceProvider : IServiceProvider
        {
            private readonly IDictionary<Type, object> services;

            public ServiceProvider(IDictionary<Type, object> services)
            {
                this.services = services;
            }

            public object GetService(Type serviceType) => this.services.TryGetValue(serviceType, out var service) ? service : null;
        }
    }
}
