/*
 * View base for asset pages that passes asset-generation notices to its DataContext, which must be
 * an IImagesPropertyPageViewModel.
 */
using Telerik.BlackDragon.Client.UI.Helpers;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Views
{
	public abstract class AssetsPropertyPageViewBase : PropertyPageViewBase, IAssetsPageView
	{
		/// <summary>
		/// A hard cast: a DataContext of another type throws InvalidCastException, and a null one
		/// makes OnAssetsGenerated throw NullReferenceException.
		/// </summary>
		private IImagesPropertyPageViewModel ViewModel
		{
			get
			{
				return (IImagesPropertyPageViewModel)this.DataContext;
			}
		}

		public void OnAssetsGenerated(ImageType imageType)
		{
			ViewModel.OnAssetsGenerated(imageType);
		}
	}
}
