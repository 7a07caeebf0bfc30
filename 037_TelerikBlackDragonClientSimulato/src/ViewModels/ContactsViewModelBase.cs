/*
 * Asks the user to confirm before clearing or reloading the simulated contacts, using the imported
 * message display service. It calls the imported contacts service only on a Yes answer.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator.Properties;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class ContactsViewModelBase
    {
        [Import]
        public Service.IContactsService ContactsService { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        public void RemoveAllContacts()
        {
            // The returned task is discarded, so this method returns as soon as the question is
            // shown, before the user answers.
            TryRemoveAllContactsAsync();
        }
        public void LoadDefaultContacts()
        {
            this.TryLoadDefaultContactsAsync();
        }

        private async Task TryRemoveAllContactsAsync()
        {
            var messageBoxResult =
                await this.MessageDisplayService.ShowMessage(
                    Resources.RemoveAllContactsQuestion,
                    Resources.RemoveAllContactsCaption,
                    MessageBoxButton.YesNo,
                    NotificationImage.Question);

            // Any result other than Yes leaves the contacts untouched.
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                this.ContactsService.RemoveAllContacts();
            }
        }

        private async Task TryLoadDefaultContactsAsync()
        {
            var messageBoxResult =
                await this.MessageDisplayService.ShowMessage(
                    Resources.LoadDefaultContactsQuestion,
                    Resources.LoadDefaultContactsCaption,
                    MessageBoxButton.YesNo,
                    NotificationImage.Question);

            if (messageBoxResult == MessageBoxResult.Yes)
            {
                this.ContactsService.LoadDefaultContacts();
            }
        }
    }
}
