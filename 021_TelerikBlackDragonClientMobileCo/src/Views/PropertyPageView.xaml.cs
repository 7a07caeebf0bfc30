/*
 * UserControl base for property pages that exposes its DataContext as a mobile property page view
 * model.
 */
using System.Windows.Controls;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Views
{
	public abstract class PropertyPageViewBase : UserControl, IPropertyPageView
	{
		public IMobilePropertyPageViewModel ViewModel
		{
			get
			{
				// Gives null when the DataContext is missing or of another type.
				return this.DataContext as IMobilePropertyPageViewModel;
			}
		}
	}
}
