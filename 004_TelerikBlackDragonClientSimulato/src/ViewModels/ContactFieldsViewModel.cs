/*
 * Keeps a list of ContactFieldViewModel items in step with a ContactsObjectCollection of
 * ContactField models. The wrapper list is built once from the models and cached. Every add or
 * delete then updates both the model collection and the cache, and Refresh reloads the visible
 * items from the cache.
 */
namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Sensors.ContactsObjects;
    using Telerik.BlackDragon.Client.Simulator.Sensors;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    public class ContactFieldsViewModel : ItemSelectionViewModel<ContactFieldViewModel>
    {
        private readonly ContactsObjectCollection<ContactField> contactFields;
        /// <summary>
        /// Cache of wrappers; stays null when the constructor received a null collection.
        /// </summary>
        private ICollection<ContactFieldViewModel> viewModels;

        public string DetailsViewHeader { get; private set; }

        public ContactFieldsViewModel(ContactsObjectCollection<ContactField> contactFields, string detailsViewHeader)
        {
            this.contactFields = contactFields;
            this.DetailsViewHeader = detailsViewHeader;
            this.AddFieldCommand = new DelegateCommand(this.AddField);

            this.Refresh();
        }

        public ICommand AddFieldCommand { get; private set; }

        public void Refresh()
        {
            this.ProtectedItems.Clear();

            // Generated only on the first call, so later refreshes reuse the same wrapper objects
            // and keep their state.
            if (this.viewModels == null)
            {
                this.GenerateViewModels();
            }

            this.LoadItems(this.viewModels);
        }

        public void DeleteField()
        {
            // Relies on the caller having set SelectedItem; the model is removed before its
            // wrapper, then the list reloads.
            this.contactFields.Remove(this.SelectedItem.ContactField);
            this.viewModels.Remove(this.SelectedItem);

            this.Refresh();
        }

        private void AddField()
        {
            var contactField = new ContactField();
            var viewModel = new ContactFieldViewModel(this, contactField, this.DetailsViewHeader);
            // Items is not reloaded here, so the new field shows in the list only after a later
            // Refresh.
            this.SelectedItem = viewModel;
            this.contactFields.Add(contactField);

            this.viewModels.Add(viewModel);

            viewModel.Show();
        }

        private void GenerateViewModels()
        {
            if (this.contactFields != null)
            {
                this.viewModels = this.contactFields.Select(cf => new ContactFieldViewModel(this, cf, this.DetailsViewHeader)).ToList();
            }
        }
    }
}
