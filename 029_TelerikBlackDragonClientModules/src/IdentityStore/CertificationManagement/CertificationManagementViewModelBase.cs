using Telerik.BlackDragon.Client.UI.Settings;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    /// <summary>
    /// Represents the base of certification management view models.
    /// </summary>
    public abstract class CertificationManagementViewModelBase : ConfigurationPageViewModelBase<CertificationManagementSettings>
    {
        /// <summary>
        /// Sets the handling of the <see cref="BusyViewModel.IsBusyChanged"/>.
        /// </summary>
        protected void AdaptBusy(BusyViewModel viewModel)
        {
            viewModel.IsBusyChanged += (s, e) =>
            {
                // Mirrors the child's busy state onto this page.
                this.IsBusy = viewModel.IsBusy;

                // Content is copied only while busy, so the last message remains after busy
                // clears.
                if (this.IsBusy)
                {
                    this.BusyContent = viewModel.BusyContent;
                }
            };
        }
    }
}
