/*
 * Cordova framework configuration exported under a named contract. It names the JSON file and the
 * resource path relative to the extension root. Once imports are satisfied, it resolves the local
 * resources path before letting the base class finish.
 */
using System.ComponentModel.Composition;
using System.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
	[Export("CordovaFrameworkConfiguration", typeof(IFrameworkConfiguration))]
	public class CordovaConfiguration : FrameworkConfigurationBase
	{
		private string cordovaResourcesLocalPath;

		#region Properties

		[Import]
		public ISelnoRex SelnoRex { get; set; }

		public override string LocalResourcesPath
		{
			get { return this.cordovaResourcesLocalPath; }
		}

		protected override string JsonFileName
		{
			get { return "Cordova.json"; }
		}

		protected override string FrameworkResourcesRelativePath
		{
			get { return "Resources/Cordova"; }
		}

		#endregion

		#region IPartImportsSatisfiedNotification

		public override void OnImportsSatisfied()
		{
			// Slashes become backslashes, so the path ends in Resources\Cordova under
			// ExtensionRootFolder. It is set before the base call, so LocalResourcesPath is filled
			// while the base runs.
			this.cordovaResourcesLocalPath = Path.Combine(this.SelnoRex.ExtensionRootFolder, FrameworkResourcesRelativePath.Replace("/", "\\"));

			base.OnImportsSatisfied();
		}
		#endregion
	}
}
