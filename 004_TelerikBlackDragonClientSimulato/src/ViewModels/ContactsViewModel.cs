/*
 * Lists every contact returned by IContactsService as ContactViewModel items and reloads the whole
 * list whenever the service raises ContactsChanged. It is a MEF export: services arrive through
 * imports after construction, so anything that needs them is set up in OnImportsSatisfied. Each
 * listed contact is a clone that carries the original's Id.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator.Service;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Helpers;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
	[Export]
	public class ContactsViewModel : ItemSelectionViewModel<ContactViewModel>, IPartImportsSatisfiedNotification
	{
		[Import]
		public IContactsService ContactsService { get; set; }

		[Import]
		public IMessageDisplayService MessageDisplayService { get; set; }

		[Import]
		public IFileSystemHelper FileSystemHelper { get; set; }

		[Import]
		public IFileDialogService FileDialogService { get; set; }

		[Import]
		public ContactsViewModelBase ContactsViewModelBase { get; set; }

		public ICommand AddCommand { get; private set; }

		public ICommand RemoveAllCommand { get; private set; }

		public ICommand LoadDefaultCommand { get; private set; }

		/// <summary>
		/// Imports are not set yet at this point, so only AddCommand, which needs none, is created.
		/// </summary>
		public ContactsViewModel()
		{
			this.AddCommand = new DelegateCommand(this.AddContact);
		}

		public void OnImportsSatisfied()
		{
			// These delegate to ContactsViewModelBase and can only be built once that import
			// exists.
			this.RemoveAllCommand = new DelegateCommand(this.ContactsViewModelBase.RemoveAllContacts);
			this.LoadDefaultCommand = new DelegateCommand(this.ContactsViewModelBase.LoadDefaultContacts);

			this.ContactsService.ContactsChanged += OnContactsChanged;

			this.Refresh();
		}

		public void Refresh()
		{
			this.ProtectedItems.Clear();

			string[] fields = { "*" };

			var options = new ContactsFindOptions
			{
				Multiple = true
			};

			// Select is lazy, so cloning and wrapping happen only when LoadItems enumerates the
			// results.
			var contacts = this.ContactsService.Find(fields, options)
							   .Select(this.CopyContactExact)
							   .Select(this.CreateContentViewModel);

			this.LoadItems(contacts);
		}

		private void OnContactsChanged(object sender, EventArgs args)
		{
			this.Refresh();
		}

		/// <summary>
		/// The new contact is not passed to the service here; it is only wrapped, shown under the
		/// given title, and selected.
		/// </summary>
		private void AddContact()
		{
			var contact = new Contact();
			var view = this.CreateContentViewModel(contact);

			view.Show("New contact");

			this.SelectedItem = view;
		}

		private Contact CopyContactExact(Contact contact)
		{
			// Id is read before cloning and written onto the copy, so the copy carries the
			// original's Id whatever Clone does with it.
			var oldId = contact.Id;
			var newContact = this.ContactsService.Clone(contact);

			newContact.Id = oldId;
			return newContact;
		}

		private ContactViewModel CreateContentViewModel(Contact model)
		{
			return new ContactViewModel(this, this.ContactsService, this.MessageDisplayService, this.FileSystemHelper, this.FileDialogService, model);
		}
	}
}
