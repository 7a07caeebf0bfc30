/*
 * Closes the properties pane whenever the data navigator's selection changes to nothing selected.
 * The handler is subscribed once imports are satisfied, and a change that still leaves an item
 * selected does nothing here.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Controllers
{
	class DataPropertiesController : IController, IPartImportsSatisfiedNotification
	{
		[Import]
		public IPropertiesService PropertiesService { get; set; }
		
		[Import]
		public DataNavigatorViewModel DataNavigatorViewModel { get; set; }

		public void OnImportsSatisfied()
		{
			DataNavigatorViewModel.SelectedItemsChanged += OnSelectionChanged;
		}

		void OnSelectionChanged(object sender, EventArgs eventArgs)
		{
			if (!DataNavigatorViewModel.HasSelectedItem)
			{
				PropertiesService.CloseProperties();
			}
		}
	}
}
