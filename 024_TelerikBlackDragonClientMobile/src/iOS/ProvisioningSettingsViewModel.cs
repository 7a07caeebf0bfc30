/*
 * Manages the user's list of iOS provisioning profiles: it shows the store service's provisions,
 * keeps only those in User scope, and offers add and remove commands. Adding browses for one file,
 * parses its bytes, refuses a duplicate identifier, warns about an expired profile and then passes
 * the file to the store service. Removing asks a yes/no question first. Both operations show a
 * busy indication that the finally block always clears, and they report any exception through the
 * message service instead of letting it escape. All services arrive as MEF property imports, so
 * they can be used only after composition and not in the constructor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Server.Services.MobileProvisionStoreService;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    [Export]
    public class ProvisioningSettingsViewModel : ItemSelectionViewModel<Provision>
    {
        [Import]
        internal IFileDialogService FileDialogService
        {
            get;
            set;
        }

        [Import]
        internal IMobileProvisionStoreService MobileProvisionStoreService
        {
            get;
            set;
        }

        [Import]
        internal DevicesViewModel DevicesViewModel
        {
            get;
            set;
        }

        [Import]
        internal IMessageDisplayService MessageDisplayService
        {
            get;
            set;
        }

        private readonly DelegateCommand addProvisionCommand;
        private readonly DelegateCommand<Provision> removeProvisionCommand;


        /// <summary>
        /// The commands are built here, before the imports are set, which works because they reach
        /// the services only when they are executed.
        /// </summary>
        public ProvisioningSettingsViewModel()
        {
            this.addProvisionCommand = new DelegateCommand(this.AddNewProvision);
            this.removeProvisionCommand = new DelegateCommand<Provision>(this.RemoveProvision);
        }

        public ICommand AddProvisionCommand
        {
            get { return this.addProvisionCommand; }
        }

        public ICommand RemoveProvisionCommand
        {
            get { return this.removeProvisionCommand; }
        }

        /// <summary>
        /// Only User-scope provisions pass this predicate, so provisions of other scopes stay in
        /// the store but are not listed.
        /// </summary>
        protected override Predicate<Provision> ItemsFilter
        {
            get
            {
                return provision => provision.SettingsScope == SettingsScope.User;
            }
        }

        /// <summary>
        /// The source argument is ignored and the view wraps
        /// MobileProvisionStoreService.Provisions, so the import must already be set when the base
        /// class asks for the view.
        /// </summary>
        protected override ICollectionView CreateCollectionView(IEnumerable source)
        {
            return new CollectionView(this.MobileProvisionStoreService.Provisions);
        }

        /// <summary>
        /// The file dialog gets a label and the extension without its dot.
        /// </summary>
        private readonly FileTypeFilter provisionFileTypeFilter = new FileTypeFilter("Developer Provisioning Profile", "mobileprovision");

        /// <summary>
        /// Nothing awaits this async void handler, so the catch block is the only place its
        /// failures surface. If the user cancels, file is null and no busy text is set, yet finally
        /// still runs EndBusyIndication, which only resets state.
        /// </summary>
        private async void AddNewProvision()
        {
            try
            {
                var file = this.FileDialogService.BrowseForSingleFile(this.provisionFileTypeFilter);
                if (file != null)
                {
                    this.SetBusyIndication(Properties.Resources.ImportBusyMessage);
                    await this.TryImportProvision(file.Contents);
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether in browsing, reading or importing, ends in the same
                // generic error and the exception details are not shown.
                this.MessageDisplayService.ShowErrorMessage(Properties.Resources.ProvisionImportingFailedMessage, Properties.Resources.ProvisionImportingFailedCaption);
            }
            finally
            {
                this.EndBusyIndication();
            }
        }

        /// <summary>
        /// Checks run in a fixed order: parse, duplicate, expiry, import. The duplicate test looks
        /// at every provision in the store, not just the filtered User ones, so a provision of
        /// another scope with the same Identifier also blocks the import.
        /// </summary>
        private async System.Threading.Tasks.Task TryImportProvision(IFileContents fileContents)
        {
            ProvisionData provisionData;
            if (ProvisionParser.TryParse(fileContents.ToByteArray(), out provisionData))
            {
                bool alreadyExists = this.MobileProvisionStoreService.Provisions.Any(item => item.Identifier == provisionData.Identifier);
                if (alreadyExists)
                {
                    string errorMessage = string.Format(Properties.Resources.DuplicateProvisionMessage, provisionData.Identifier);
                    this.MessageDisplayService.ShowErrorMessage(errorMessage, Properties.Resources.DuplicateProvisionCaption);
                    return;
                }

                // The comparison uses local DateTime.Now, and an expiration exactly equal to now
                // counts as expired. The profile is only warned about and is still imported.
                if (provisionData.ExpirationDate <= DateTime.Now)
                {
                    this.MessageDisplayService.ShowMessage(Properties.Resources.ImportingExpiredProvisionMessage, Properties.Resources.ExpiredProvisionCaption, MessageBoxButton.OK, NotificationImage.Warning);
                }

                // The service receives the raw file through a new stream from OpenRead, not the
                // parsed ProvisionData.
                await this.MobileProvisionStoreService.ImportProvisionAsync(fileContents.OpenRead());
            }
            else
            {
                this.MessageDisplayService.ShowErrorMessage(Properties.Resources.InvalidProvisionMessage, Properties.Resources.InvalidProvisionCaption);
            }
        }

        /// <summary>
        /// The confirmation is awaited first. Answering No leaves the store unchanged, and the
        /// finally block still clears the busy state.
        /// </summary>
        private async void RemoveProvision(Provision provision)
        {
            string message = string.Format(Properties.Resources.DeletingProvisionMessage, provision.Name);

            try
            {
                var result = await this.MessageDisplayService.ShowMessage(message, Properties.Resources.DeletingProvisionCaption, MessageBoxButton.YesNo, NotificationImage.Question);
                this.SetBusyIndication(Properties.Resources.DeleteBusyMessage);
                if (result == MessageBoxResult.Yes)
                {
                    await this.MobileProvisionStoreService.RemoveProvisionAsync(provision);
                }
            }
            catch (Exception ex)
            {
                this.MessageDisplayService.ShowErrorMessage(Properties.Resources.DeletingProvisionFailedMessage, Properties.Resources.DeletingProvisionFailedCaption);
            }
            finally
            {
                this.EndBusyIndication();
            }
        }

        /// <summary>
        /// Restores the default busy text so that the import or delete message does not remain
        /// after the work ends.
        /// </summary>
        private void EndBusyIndication()
        {
            this.IsBusy = false;
            this.BusyContent = Properties.Resources.DefaultBusyMessage;
        }
    }
}
