/*
 * Exposes one ContactField to the editor. Type, Value and Preferred write straight into the field
 * and notify only when the value really changes. IsFieldDetailsVisible opens and closes the
 * details view. The commands call back into the owning ContactFieldsViewModel, which selects this
 * item before editing or deleting it.
 */
namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    using System.Windows.Input;
    using Sensors.ContactsObjects;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    /// <summary>
    /// One phone number, e-mail, messenger, URL, category or photo of a contact being edited.
    /// </summary>
    public class ContactFieldViewModel : ViewModelBase
    {
        private readonly ContactFieldsViewModel parentViewModel;
        private readonly ContactField field;
        /// <summary>
        /// Display state only; it is not part of the contact.
        /// </summary>
        private bool isFieldDetailsVisible;

        public ContactFieldViewModel(ContactFieldsViewModel parentViewModel, ContactField field, string detailsViewHeader)
        {
            this.parentViewModel = parentViewModel;
            this.field = field;
            // Header text for this field's details view, fixed at construction.
            this.DetailsViewHeader = detailsViewHeader;

            this.HideFieldDetailsCommand = new DelegateCommand(this.Hide);
            this.EditFieldCommand = new DelegateCommand(this.Edit);
            this.DeleteFieldCommand = new DelegateCommand(this.Delete);
        }

        public ContactField ContactField
        {
            get { return this.field; }
        }

        public string DetailsViewHeader { get; private set; }

        public ICommand HideFieldDetailsCommand { get; private set; }

        public ICommand EditFieldCommand { get; private set; }

        public ICommand DeleteFieldCommand { get; private set; }

        public string Type
        {
            get
            {
                return this.field.Type;
            }

            set
            {
                // Writes go into the ContactField at once, so the contact holds the new type
                // before any save or refresh. Assigning the same value raises nothing.
                if (this.field.Type != value)
                {
                    this.field.Type = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }

        public string Value
        {
            get
            {
                return this.field.Value;
            }

            set
            {
                if (this.field.Value != value)
                {
                    this.field.Value = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }

        public bool Preferred
        {
            get
            {
                return this.field.Preferred;
            }

            set
            {
                // Each real toggle of Preferred notifies; setting the same value again does not.
                if (this.field.Preferred != value)
                {
                    this.field.Preferred = value;
                    this.RaisePropertyChanged("Preferred");
                }
            }
        }

        /// <summary>
        /// Show, Hide and Edit all go through this setter, so the view hears of every change.
        /// </summary>
        public bool IsFieldDetailsVisible
        {
            get
            {
                return this.isFieldDetailsVisible;
            }

            set
            {
                if (this.isFieldDetailsVisible != value)
                {
                    this.isFieldDetailsVisible = value;
                    this.RaisePropertyChanged("IsFieldDetailsVisible");
                }
            }
        }

        public void Show()
        {
            // Opens the details without changing the parent's selection; Edit selects first.
            this.IsFieldDetailsVisible = true;
        }

        /// <summary>
        /// Closing the details ends the edit, so the list shows the new values.
        /// </summary>
        private void Hide()
        {
            this.IsFieldDetailsVisible = false;
            this.parentViewModel.Refresh();
        }

        private void Edit()
        {
            // This item is selected first, so the parent's selected item and the open details
            // refer to the same field.
            this.parentViewModel.SelectedItem = this;
            this.Show();
        }

        /// <summary>
        /// The parent deletes its selected item, so this one is selected first.
        /// </summary>
        private void Delete()
        {
            this.parentViewModel.SelectedItem = this;
            this.parentViewModel.DeleteField();
        }
    }
}
