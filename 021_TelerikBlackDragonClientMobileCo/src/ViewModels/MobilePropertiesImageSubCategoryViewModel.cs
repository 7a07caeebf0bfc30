/*
 * Middle level of the image tree: a named subcategory whose value starts as an empty list of image
 * view models.
 */
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	public class MobilePropertiesImageSubCategoryViewModel : NameValueViewModelBase<string, SuspendableObservableCollection<MobilePropertiesImageViewModel>>
	{
		public MobilePropertiesImageSubCategoryViewModel()
		{
			this.Value = new SuspendableObservableCollection<MobilePropertiesImageViewModel>();
		}
	}
}
