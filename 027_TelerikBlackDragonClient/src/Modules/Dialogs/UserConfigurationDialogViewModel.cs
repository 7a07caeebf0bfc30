using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Modules.Dialogs
{
    /// <summary>
    /// Represents view model that holds the available configuration pages.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserConfigurationDialogViewModel : ConfigurationDialogViewModelBase, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Gets or sets the user settings service.
        /// </summary>
        /// <value>The settings service.</value>
        [Import]
        public IUserSettingsService UserSettingsService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the configuration descriptor provider.
        /// </summary>
        /// <value>The configuration descriptor provider.</value>
        [Import]
        public IConfigurationDescriptorProvider ConfigurationDescriptorProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Called when the imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // This runs once MEF has set both imports. Each export is NonShared, so every dialog
            // gets its own tabs and page cache.
            this.Initialize(this.ConfigurationDescriptorProvider.GetCategoryDescriptors(), this.ConfigurationDescriptorProvider.GetPageDescriptors());
        }

        /// <summary>
        /// Saves the settings of the configuration pages.
        /// </summary>
        public override Task SaveSettings()
        {
            // Persists the settings object that the pages wrote into during the base save.
            return this.UserSettingsService.SaveSettings();
        }

        protected override IConfigurationPage CreateConfigurationPage(IConfigurationPageDescriptor pageDescriptor)
        {
            IConfigurationPage page = base.CreateConfigurationPage(pageDescriptor);

            // The page is returned before its settings arrive, so it must tolerate Settings being
            // unset for a while. Because this is async void, an exception from GetSettings is not
            // observed by the caller.
            this.InitializePageAsync(page);

            return page;
        }

        private async void InitializePageAsync(IConfigurationPage page)
        {
            if (page != null)
            {
                page.Settings = await this.UserSettingsService.GetSettings();
            }
        }
    }
}
