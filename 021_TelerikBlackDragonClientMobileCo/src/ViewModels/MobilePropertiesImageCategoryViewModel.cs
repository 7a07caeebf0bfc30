/*
 * Top level of the image tree: a named category whose value is a list of subcategories, created
 * empty so callers can add to it at once.
 */
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	public class MobilePropertiesImageCategoryViewModel : NameValueViewModelBase<string, SuspendableObservableCollection<MobilePropertiesImageSubCategoryViewModel>>
	{
		public MobilePropertiesImageCategoryViewModel()
		{
			this.Value = new SuspendableObservableCollection<MobilePropertiesImageSubCategoryViewModel>();
		}
	}
}
