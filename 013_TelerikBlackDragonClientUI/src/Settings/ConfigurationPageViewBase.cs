using System.Windows.Controls;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.UI.Settings
{
    /// <summary>
    /// Derive the configuration page view from this base class to have "Settings" component injected in your data context.
    /// </summary>
    public class ConfigurationPageViewBase : UserControl, IConfigurationPage
    {
        /// <summary>
        /// Must be set by the derived view before Settings is read or assigned.
        /// </summary>
        protected IConfigurationPageViewModel ViewModel { get; set; }

        public virtual ISettings Settings
        {
            get
            {
                return this.ViewModel.Settings;
            }

            set
            {
                this.ViewModel.Settings = value;
                // The data context is set only after Settings has been assigned, so bindings first
                // see the view model with settings in place.
                this.DataContext = this.ViewModel;
            }
        }

        public void SaveSettings()
        {
            this.ViewModel.SaveSettings();
        }
    }
}
