/*
 * Configures the shared images property page for iOS by supplying the "iOS" resources folder name
 * and allowing only png for splash screens.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
	[Export(typeof(iOSImagesPropertyPageViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class iOSImagesPropertyPageViewModel : ImagesPropertyPageViewModelBase, IMobilePropertyPageViewModel
	{
		/// <summary>
		/// A single static array is returned on every call, so a change to its contents affects all
		/// instances.
		/// </summary>
		private static readonly string[] splashScreenExtensions = new[]
		{
			"png",
		};

		protected override string ResourcesPlatformFolderName
		{
			get { return "iOS"; }
		}

		protected override string[] SupportedSplashScreenExtensions
		{
			get { return iOSImagesPropertyPageViewModel.splashScreenExtensions; }
		}
	}
}
