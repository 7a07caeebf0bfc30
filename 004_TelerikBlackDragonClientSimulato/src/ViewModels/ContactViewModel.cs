/*
 * Wraps one Contact for display and editing. Simple properties write straight into the contact,
 * and the constructor builds child view models for the name, field lists and addresses over the
 * contact's own objects. Commands open and close the details view. Save hands the contact to the
 * contacts service and, if that fails, shows an error and keeps the details open. Cancel asks the
 * parent list to reload, Delete removes a stored contact by Id, and ChoosePhoto puts a picked
 * image file into the first photo field.
 */
namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    using System;
    using System.Linq;
    using System.Windows.Input;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects;
    using Telerik.BlackDragon.Client.Simulator.Service;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common.Helpers;

    /// <summary>
    /// One contact of the simulated address book, listed in the contacts pane and edited there; Save
    /// writes it to the contacts store, whose change reloads the list.
    /// </summary>
    public class ContactViewModel : ViewModelBase
    {
        /// <summary>
        /// Caption of every error box this class shows.
        /// </summary>
        private const string ErrorCaption = "Contacts";

        private readonly ContactsViewModel parentViewModel;
        private readonly IContactsService contactsService;
        private readonly IMessageDisplayService messageDisplayService;
        private readonly IFileSystemHelper fileSystemHelper;
        private readonly IFileDialogService fileDialogService;
        private readonly Contact contact;
        private bool isDetailsVisible;
        private string detailsHeader;

        public ContactViewModel(ContactsViewModel parentViewModel, IContactsService contactsService, IMessageDisplayService messageDisplayService, IFileSystemHelper fileSystemHelper, IFileDialogService fileDialogService, Contact contact)
        {
            this.parentViewModel = parentViewModel;
            this.contactsService = contactsService;
            this.messageDisplayService = messageDisplayService;
            this.fileSystemHelper = fileSystemHelper;
            this.fileDialogService = fileDialogService;
            this.contact = contact;
            // Runs before the child view models below read contact.Name and the contact's
            // collections, so they wrap whatever it sets up.
            contact.InitializeEmptyProperties();

            this.Name = new ContactNameViewModel(this, contact.Name);
            this.PhoneNumbers = new ContactFieldsViewModel(contact.PhoneNumbers, "Phone number");
            this.Emails = new ContactFieldsViewModel(contact.Emails, "E-mail");
            this.InstantMessengers = new ContactFieldsViewModel(contact.InstantMessengers, "Instant messenger");
            this.Urls = new ContactFieldsViewModel(contact.Urls, "URL");
            this.Categories = new ContactFieldsViewModel(contact.Categories, "Category");
            // Addresses have their own view model, which removes and adds entries in
            // contact.Addresses itself.
            this.Addresses = new ContactAddressesViewModel(contact.Addresses);

            // Edit always reopens the details under the "Edit contact" header. Show is public, so
            // a caller can open them under another header.
            this.EditCommand = new DelegateCommand(() => this.Show("Edit contact"));
            // Bound to the name view model's Show, so this command opens the name editor rather
            // than the contact details.
            this.EditNameCommand = new DelegateCommand(this.Name.Show);
            this.SaveCommand = new DelegateCommand(this.Save);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            this.DeleteCommand = new DelegateCommand(this.Delete);
            this.ChoosePhotoCommand = new DelegateCommand(this.ChoosePhoto);
        }

        public Contact Contact
        {
            get { return this.contact; }
        }

        public ContactNameViewModel Name { get; private set; }

        public ContactFieldsViewModel PhoneNumbers { get; private set; }

        public ContactFieldsViewModel Emails { get; private set; }

        public ContactFieldsViewModel InstantMessengers { get; private set; }

        public ContactFieldsViewModel Urls { get; private set; }

        public ContactFieldsViewModel Categories { get; private set; }

        public ContactAddressesViewModel Addresses { get; private set; }

        public ICommand EditCommand { get; private set; }

        public ICommand EditNameCommand { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand DeleteCommand { get; private set; }

        public ICommand ChoosePhotoCommand { get; private set; }

        public string DisplayName
        {
            get
            {
                return this.contact.DisplayName;
            }

            set
            {
                // Like the other editable properties, this setter writes into the contact at once
                // and notifies only when the value changes. Nothing is stored until Save.
                if (this.contact.DisplayName != value)
                {
                    this.contact.DisplayName = value;
                    this.RaisePropertyChanged("DisplayName");
                }
            }
        }

        public string FullName
        {
            // Read-only. Its change notification comes from UpdateFullName, which rewrites
            // Name.Formatted.
            get { return this.contact.Name.Formatted; }
        }

        public string Nickname
        {
            get
            {
                return this.contact.Nickname;
            }

            set
            {
                if (this.contact.Nickname != value)
                {
                    this.contact.Nickname = value;
                    this.RaisePropertyChanged("Nickname");
                }
            }
        }

        public string Note
        {
            get
            {
                return this.contact.Note;
            }

            set
            {
                if (this.contact.Note != value)
                {
                    this.contact.Note = value;
                    this.RaisePropertyChanged("Note");
                }
            }
        }

        public DateTime? Birthday
        {
            get
            {
                return this.contact.Birthday;
            }

            set
            {
                // The nullable comparison treats null and a date as different, so clearing the
                // birthday also notifies.
                if (this.contact.Birthday != value)
                {
                    this.contact.Birthday = value;
                    this.RaisePropertyChanged("Birthday");
                }
            }
        }

        /// <summary>
        /// The first photo's address, or null.
        /// </summary>
        public string Photo
        {
            get
            {
                // ChoosePhoto writes to this same first entry, so the picture it picks is what
                // this getter returns.
                var photo = this.contact.Photos.FirstOrDefault();
                return photo == null ? null : photo.Value;
            }
        }

        public string DetailsHeader
        {
            get
            {
                return this.detailsHeader;
            }

            // Private: only Show changes the header.
            private set
            {
                if (this.detailsHeader != value)
                {
                    this.detailsHeader = value;
                    this.RaisePropertyChanged("DetailsHeader");
                }
            }
        }

        public bool IsDetailsVisible
        {
            get
            {
                return this.isDetailsVisible;
            }

            set
            {
                if (this.isDetailsVisible != value)
                {
                    this.isDetailsVisible = value;
                    this.RaisePropertyChanged("IsDetailsVisible");
                }
            }
        }

        public void Show(string header)
        {
            // The header is set before the details become visible, so the details open under the
            // new header.
            this.DetailsHeader = header;
            this.IsDetailsVisible = true;
        }

        /// <summary>
        /// Builds the full name from its parts: prefix, given, middle and family names and suffix,
        /// the empty ones left out.
        /// </summary>
        public void UpdateFullName()
        {
            var name = this.contact.Name;
            // Example: prefix "Dr.", given "Given", middle "", family "Family" and suffix null
            // give "Dr. Given Family". Null, empty and whitespace-only parts are dropped, and the
            // rest are joined with single spaces.
            var parts = new[] { name.HonorificPrefix, name.GivenName, name.MiddleName, name.FamilyName, name.HonorificSuffix };
            name.Formatted = string.Join(" ", parts.Where(part => !string.IsNullOrWhiteSpace(part)));
            // FullName has no setter, so this notification is what makes bound views read it
            // again.
            this.RaisePropertyChanged("FullName");
        }

        private void Save()
        {
            string errorMessage;
            // On failure the service's message is shown and the details stay open, so the user can
            // correct the contact and try again.
            if (!this.contactsService.TrySave(this.contact, out errorMessage))
            {
                this.messageDisplayService.ShowErrorMessage(errorMessage, ErrorCaption);
                return;
            }

            this.IsDetailsVisible = false;
        }

        /// <summary>
        /// Drops the edits by reading the contacts again.
        /// </summary>
        private void Cancel()
        {
            this.IsDetailsVisible = false;
            this.parentViewModel.Refresh();
        }

        private void Delete()
        {
            // Without an Id the service is not called; the details close either way.
            if (!string.IsNullOrEmpty(this.contact.Id))
            {
                this.contactsService.Remove(this.contact.Id);
            }

            this.IsDetailsVisible = false;
        }

        /// <summary>
        /// The chosen picture becomes the contact's first photo, as a file address.
        /// </summary>
        private void ChoosePhoto()
        {
            var file = this.fileDialogService.BrowseForSingleFile(new FileTypeFilter("Images", "png", "jpg", "jpeg", "gif", "bmp"));
            // A null result, or a path the file system helper does not find, leaves the photo
            // unchanged.
            if (file == null || !this.fileSystemHelper.FileExists(file.FullPath))
            {
                return;
            }

            var photo = this.contact.Photos.FirstOrDefault();
            if (photo == null)
            {
                // With no photo yet, a new field of type "url" is added. An existing first photo
                // is reused, so choosing again replaces it rather than adding a second.
                photo = new ContactField { Type = "url" };
                this.contact.Photos.Add(photo);
            }

            photo.Value = new Uri(file.FullPath).AbsoluteUri;
            // Photo is computed from the collection, so it has to be announced by hand after the
            // change.
            this.RaisePropertyChanged("Photo");
        }
    }
}
