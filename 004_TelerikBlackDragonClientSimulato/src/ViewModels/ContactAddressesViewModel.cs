/*
 * Keeps two parallel lists: the contact's address collection and one ContactAddressViewModel per
 * address. Every add and delete is mirrored into both. Refresh clears the inherited item list and
 * reloads it from the view model list.
 */
namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Sensors.ContactsObjects;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    /// <summary>
    /// The addresses of a contact being edited; edits go straight into the contact's collection.
    /// </summary>
    public class ContactAddressesViewModel : ItemSelectionViewModel<ContactAddressViewModel>
    {
        private readonly ContactsObjectCollection<ContactAddress> addresses;
        private readonly List<ContactAddressViewModel> viewModels;

        public ContactAddressesViewModel(ContactsObjectCollection<ContactAddress> addresses)
        {
            this.addresses = addresses;
            // One view model per address, in collection order, each with this as its parent.
            this.viewModels = addresses.Select(address => new ContactAddressViewModel(this, address)).ToList();
            this.AddAddressCommand = new DelegateCommand(this.AddAddress);

            this.Refresh();
        }

        public ICommand AddAddressCommand { get; private set; }

        public void Refresh()
        {
            this.ProtectedItems.Clear();
            this.LoadItems(this.viewModels);
        }

        /// <summary>
        /// Removes the selected address.
        /// </summary>
        public void DeleteField()
        {
            // Needs a selected item: with none, SelectedItem.ContactAddress throws. The address
            // and its view model are removed before Refresh, so the reloaded list leaves them out.
            this.addresses.Remove(this.SelectedItem.ContactAddress);
            this.viewModels.Remove(this.SelectedItem);

            this.Refresh();
        }

        private void AddAddress()
        {
            // The new address joins both lists and is selected, and its details open at once for
            // editing.
            var address = new ContactAddress();
            var viewModel = new ContactAddressViewModel(this, address);
            this.addresses.Add(address);
            this.viewModels.Add(viewModel);
            this.SelectedItem = viewModel;

            viewModel.Show();
        }
    }
}
