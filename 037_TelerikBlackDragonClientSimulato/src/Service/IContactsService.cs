/*
 * Contract for a contact store that callers query, edit, reset and move to or from files, with
 * ContactsChanged telling listeners the set changed.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects;

namespace Telerik.BlackDragon.Client.Simulator.Service
{
    public interface IContactsService
    {
        IEnumerable<Contact> Find(IEnumerable<string> fieldsToSearch, ContactsFindOptions findOptions);
        bool TrySave(Contact contact, out string errorMessage);

        void Remove(string contactId);

        void RemoveAllContacts();

        void LoadDefaultContacts();

        Contact Clone(Contact contact);

        /// <summary>
        /// Both file methods report their outcome as a bool.
        /// </summary>
        bool ExportToFile(string filePath, IEnumerable<Contact> contacts);
        bool ImportFromFile(string filePath);

        event EventHandler ContactsChanged;
    }
}
