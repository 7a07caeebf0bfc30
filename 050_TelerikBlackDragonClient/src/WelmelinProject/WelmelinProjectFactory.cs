/*
 * Shared Visual Studio project factory for Welmelin projects. CreateProject redirects a bare
 * .abproject file to an .iceproj, generating one if needed, lets the base factory load it, then
 * reports template-based creation to analytics. CreateProjectCore takes the node from the subclass
 * and sites it with the package's OLE service provider. It also ties the node's Initialized and
 * Disposing events to registering and unregistering it in the project registry. PrepareBuildEngine
 * exposes the targets folder to MSBuild as a global property.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
	using System;
	using System.ComponentModel.Composition;
	using System.IO;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudioTools.Project;
	using Telerik.BlackDragon.Client.Analytics;
	using Telerik.BlackDragon.Client.WelmelinProject.ProjectGeneration;
	using Telerik.BlackDragon.Client.Services;
	using Telerik.BlackDragon.Common.Helpers;

	public abstract class WelmelinProjectFactory : ProjectFactory
	{
		private const string CreateProjectCategory = "CreateProjectType";

		[Import]
		public IProjFileGenerator ProjFileGenerator { get; set; }

		[Import]
		public IWelmelinProjectRegistry ProjectRegistry { get; set; }

		[Import]
		public IServiceProvider ServiceProvider { get; set; }

		[Import]
		public IAnalyticsService AnalyticsService { get; set; }

		protected SelnoRex Package
		{
			get { return (SelnoRex)this.package; }
		}

		public WelmelinProjectFactory(SelnoRex package)
			: base(package)
		{
		}

		protected override void CreateProject(string fileName, string location, string name, uint flags, ref Guid projectGuid, out IntPtr project, out int canceled)
		{
			var fileToLoad = fileName;
			var fileNameOnly = System.IO.Path.GetFileName(fileName);
			// Matches only a file named exactly .abproject, ignoring case: C:\app\.abproject is
			// redirected, while C:\app\x.abproject is loaded as given.
			if (string.Equals(fileNameOnly, ".abproject", StringComparison.OrdinalIgnoreCase))
			{
				fileToLoad = this.GetProjFileForAbProject(fileName, fileToLoad);
			}

			base.CreateProject(fileToLoad, location, name, flags, ref projectGuid, out project, out canceled);

			// Runs after the base call, so analytics is reached only if loading did not throw.
			this.TrackProjectCreation(flags);
		}

		private string GetProjFileForAbProject(string projFileName, string projectToLoad)
		{
			var directory = Path.GetDirectoryName(projFileName);

			var projFileNameOnly = this.ProjFileGenerator.GetProjFileName(directory);
			// For example, directory C:\app and a generator name of app give C:\app\app.iceproj.
			// If that file is missing, the generator writes one and the path it returns is used
			// instead.
			projectToLoad = Path.Combine(directory, projFileNameOnly + ".iceproj");

			if (!File.Exists(projectToLoad))
			{
				projectToLoad = this.ProjFileGenerator.Generate(directory);
			}
			return projectToLoad;
		}

		protected override ProjectNode CreateProjectCore()
		{
			var project = this.CreateWelmelinProjectNode();

			var serviceProvider = this.Package.GetService<Microsoft.VisualStudio.OLE.Interop.IServiceProvider>();

			project.SetSite(serviceProvider);

			// Registration waits for Initialized instead of happening here, and Disposing removes
			// the node from the registry. HandleOnce receives both the attach and detach actions
			// for each event.
			EventHelper.HandleOnce(
				new EventHandler(this.OnProjectInitialized),
				(h) => project.Initialized += h,
				(h) => project.Initialized -= h);

			EventHelper.HandleOnce(
				new EventHandler(this.OnProjectDisposing),
				(h) => project.Disposing += h,
				(h) => project.Disposing -= h);

			return project;
		}

		protected override bool ValidateProjectName(string projectName, out string errorMessage)
		{
			return PathEx.IsValidProjectName(projectName, out errorMessage);
		}

		protected override Microsoft.Build.Evaluation.ProjectCollection PrepareBuildEngine()
		{
			var path = System.IO.Path.DirectorySeparatorChar;

			var collection = base.PrepareBuildEngine();
			// For example, an extension root of C:\ext gives WelmelinTargets = C:\ext\Targets\,
			// ending in a separator.
			collection.SetGlobalProperty("WelmelinTargets", string.Concat(System.IO.Path.Combine(this.Package.ExtensionRootFolder, "Targets"), path));
			return collection;
		}

		private void TrackProjectCreation(uint flags)
		{
			var creationFlags = (__VSCREATEPROJFLAGS)flags;
			// Only CPF_CLONEFILE creations, meaning new projects copied from a template, are
			// tracked; opening an existing project sends nothing.
			if (creationFlags.HasFlag(__VSCREATEPROJFLAGS.CPF_CLONEFILE))
			{
				var templateName = this.GetProjectTemplateName();
				if (!string.IsNullOrEmpty(templateName))
				{
					this.AnalyticsService.TrackFeatureUsageAsync(CreateProjectCategory, templateName);
				}
			}
		}

		private string GetProjectTemplateName()
		{
			string actualWizardFileName;
			var detemineWizardTrust = this.Package.GetService<IVsDetermineWizardTrust, SVsDetermineWizardTrust>();
			if (detemineWizardTrust != null && detemineWizardTrust.GetRunningWizardTemplateName(out actualWizardFileName) == VSConstants.S_OK)
			{
				// The template name is the folder holding the wizard file, so
				// ...\MyTemplate\t.vstemplate gives MyTemplate. An empty string comes back if the
				// service is absent or the call fails, and that skips tracking.
				return Path.GetFileNameWithoutExtension(Path.GetDirectoryName(actualWizardFileName));
			}

			return string.Empty;
		}

		protected abstract WelmelinProjectNode CreateWelmelinProjectNode();

		private void OnProjectInitialized(object sender, EventArgs eventArgs)
		{
			var projectNode = (WelmelinProjectNode)sender;
			this.ProjectRegistry.Register(projectNode);
		}

		private void OnProjectDisposing(object sender, EventArgs eventArgs)
		{
			var projectNode = (WelmelinProjectNode)sender;
			this.ProjectRegistry.Unregister(projectNode);
		}
	}
}
