/*
 * Prepares the on-device debugging tools by unpacking embedded resources into a DevToolsResources
 * folder under the web browser deployment directory. A caller awaits BootstrapAsync. It first
 * waits until composition has supplied a web browser bootstrapper, then has that bootstrapper load
 * its assemblies, and then awaits the extraction. Extraction copies the embedded resources and
 * unzips four packages, each into a folder named like its zip file.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    [Export]
    public class DebugOnDevicesBootstrapper : IPartImportsSatisfiedNotification
    {
        public static readonly string DebuggingResourcesFolderPath = Path.Combine(WebBrowserResourcesHelper.DeploymentDirectory, "DevToolsResources");
        public static readonly string WebkitInspectorFolderPath = Path.Combine(DebuggingResourcesFolderPath, "webkit-inspector");
        public static readonly string NativeScriptiOSFolderPath = Path.Combine(DebuggingResourcesFolderPath, "native-script-ios");
        public static readonly string NativeScriptAndroidFolderPath = Path.Combine(DebuggingResourcesFolderPath, "native-script-android");
        public static readonly string iOSAdditionalFilesFolderPath = Path.Combine(DebuggingResourcesFolderPath, "ios-additional-files");

        /// <summary>
        /// Created lazily so the extraction runs once; every later BootstrapAsync call awaits the
        /// same task, and a failure stays in that task too.
        /// </summary>
        private readonly Lazy<Task> boostrapTask;

        /// <summary>
        /// Completed by OnImportsSatisfied once a web browser bootstrapper is present; until then
        /// BootstrapAsync waits on it.
        /// </summary>
        private readonly TaskCompletionSource compositionCompletionSource;

        #region Properties

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// AllowDefault lets this stay null after composition, and recomposition can supply it
        /// later; the completion source is only set once it is non-null.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IWebBrowserBootstrapper WebBrowserBootstrapper { get; set; }

        #endregion

        public DebugOnDevicesBootstrapper()
		{
			this.compositionCompletionSource = new TaskCompletionSource();
            this.boostrapTask = new Lazy<Task>(this.BootstrapCoreAsync);
        }

        #region Imports

        public void OnImportsSatisfied()
		{
			if (this.WebBrowserBootstrapper != null)
			{
				// A recomposition that supplies a bootstrapper again finds the source already
				// completed, which TrySetResult leaves as it is.
				this.compositionCompletionSource.TrySetResult();
			}
		}

		#endregion

		#region Public methods

		public virtual async Task BootstrapAsync()
		{
			await this.compositionCompletionSource.Task;
			// Runs on every BootstrapAsync call, before the single shared extraction task is
			// awaited.
			await this.WebBrowserBootstrapper.LoadWebBrowserAssembliesIfNeededAsync();

            await this.boostrapTask.Value;
        }

        #endregion

        #region Private methods

        private async Task BootstrapCoreAsync()
        {
            // Runs before the packages are unzipped; the zip paths used below lie in the
            // DevToolsResources folder under this same deployment directory.
            await Assembly.GetExecutingAssembly().ExtractResourcesAsync(WebBrowserResourcesHelper.DeploymentDirectory, "DevToolsResources", this.FileSystemHelper);

            this.ExtractPackage(WebkitInspectorFolderPath);
            this.ExtractPackage(NativeScriptiOSFolderPath);
            this.ExtractPackage(NativeScriptAndroidFolderPath);
            this.ExtractPackage(iOSAdditionalFilesFolderPath);
        }

        private void ExtractPackage(string devToolsPath)
        {
            // The folder names have no extension, so one is added:
            // ".../DevToolsResources/webkit-inspector" is unpacked from
            // ".../DevToolsResources/webkit-inspector.zip".
            var packagePath = Path.ChangeExtension(devToolsPath, "zip");
            PackageHelper.ExtractPackage(packagePath, devToolsPath, this.FileSystemHelper);
        }

        #endregion
    }
}
