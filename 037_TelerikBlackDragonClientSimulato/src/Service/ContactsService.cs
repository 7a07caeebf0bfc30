/*
 * Stores the simulator's contacts as one JSON database file and serves find, save, remove, bulk
 * load, clone, import and export requests against it. Every operation reads the whole database,
 * builds a new contact sequence with an updated LastId counter, and writes it all back. Reading
 * first moves or deletes a legacy database file. File access goes through ActOnDatabase, which
 * logs exceptions and turns them into CordovaErrorException with a contacts error code. Each
 * successful change raises ContactsChanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator.Properties;
using Telerik.BlackDragon.Client.Simulator.Sensors;
using Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Service
{
    [Export(typeof(IContactsService))]
    public class ContactsService : IContactsService
    {
        /// <summary>
        /// Raised after each successful write that changes the stored contacts; it is not raised
        /// when a default-contacts parse fails or an import finds nothing.
        /// </summary>
        public event EventHandler ContactsChanged;

        /// <summary>
        /// A search field equal to this value means every contact field is selected, so no fields
        /// are cleared from the results.
        /// </summary>
        public const string AllContactFieldsFilter = "*";
        /// <summary>
        /// Applies only when adding a contact without an Id; updates to existing contacts are still
        /// allowed when the database is full.
        /// </summary>
        public const int ContactsDatabaseCapacity = 1000;
        public static readonly string DatabaseFilePath = Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, "contacts.json");
        public static readonly string LegacyDatabaseDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Telerik", "Welmelin", "Simulator", "Contacts");
        public static readonly string LegacyDatabaseFilePath = Path.Combine(LegacyDatabaseDirectoryPath, "contacts.json");
        private const string ContactsDatabaseFileName = "contacts.json";

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        /// <summary>
        /// Filters the stored contacts with ContactMatches. When Multiple is false, the result is a
        /// one-element array holding the first match, or holding null if nothing matched. Unless
        /// "*" is among the search fields, each returned contact has its other fields cleared when
        /// the result is enumerated, because Select runs lazily.
        /// </summary>
        public IEnumerable<Contact> Find(IEnumerable<string> searchFields, ContactsFindOptions findOptions)
        {
            var contactsDatabase = ReadContactsDatabase();
            IEnumerable<Contact> result = Enumerable.Empty<Contact>();

            if (findOptions.Multiple)
            {
                result = contactsDatabase.Contacts.Where(c => ContactMatches(c, searchFields, findOptions));
            }
            else
            {
                result = new Contact[] { contactsDatabase.Contacts.FirstOrDefault(c => ContactMatches(c, searchFields, findOptions)) };
            }

            if (!searchFields.Contains(AllContactFieldsFilter))
            {
                result = result.Select(c =>
                {
                    if (c != null)
                    {
                        c.ClearFieldsNotInSearchFields(searchFields);
                    }

                    return c;
                });
            }

            return result;
        }

        /// <summary>
        /// Adds a contact that has no Id, or replaces the stored contact whose Id matches without
        /// regard to case. An Id not present in the database is simply appended. Returns false with
        /// a message only when the capacity check fails. Other failures come out of
        /// WriteContactsDatabase as exceptions.
        /// </summary>
        public bool TrySave(Contact contact, out string errorMessage)
        {
            errorMessage = string.Empty;

            var existingContactsDatabase = ReadContactsDatabase();
            var existingContacts = existingContactsDatabase.Contacts;

            var lastId = existingContactsDatabase.LastId;
            // Example: with 1000 stored contacts, a contact with an empty Id is rejected, but a
            // contact with Id "3" still passes and replaces the stored one.
            if (string.IsNullOrEmpty(contact.Id) && existingContacts.Count() >= ContactsDatabaseCapacity)
            {
                errorMessage = string.Format("You've reached Simulator's contacts database capacity of {0} entries.", ContactsDatabaseCapacity);
                return false;
            }

            IEnumerable<Contact> cordovaContacts = null;
            if (string.IsNullOrEmpty(contact.Id))
            {
                // New Ids come from the stored counter, not from the current count, so Ids stay
                // unique after removals. For example, LastId 7 gives the Id "8" and stores 8.
                contact.Id = (++lastId).ToInvariantCultureString();
                cordovaContacts = existingContacts.Concat(new[] { contact });
            }
            else
            {
                // Only updates are cleaned of empty collection items; new contacts are stored as
                // given.
                contact.RemoveEmptyCollectionItems();

                var remainingExistingContacts = existingContacts.Where(x => !x.Id.EqualsOrdinalIgnoreCase(contact.Id));
                cordovaContacts = remainingExistingContacts.Concat(new[] { contact });
            }

            var cordovaContactsDatabase = new ContactsDatabase()
            {
                Contacts = cordovaContacts,
                LastId = lastId
            };

            WriteContactsDatabase(cordovaContactsDatabase);
            RaiseContactsChangedEvent();
            return true;
        }

        /// <summary>
        /// Rewrites the database without the contact whose Id matches ignoring case, and keeps
        /// LastId unchanged so removed Ids are not reused. An unknown Id throws a
        /// CordovaErrorException with the Unknown code and writes nothing.
        /// </summary>
        public void Remove(string contactId)
        {
            var existingContactsDatabase = ReadContactsDatabase();
            var existingContacts = existingContactsDatabase.Contacts;

            var lastId = existingContactsDatabase.LastId;

            if (existingContacts.Any(x => string.Equals(x.Id, contactId, StringComparison.OrdinalIgnoreCase)))
            {
                var remainingExistingContacts = existingContacts.Where(x => !string.Equals(x.Id, contactId, StringComparison.OrdinalIgnoreCase));
                var cordovaContactsDatabase = new ContactsDatabase()
                {
                    Contacts = remainingExistingContacts,
                    LastId = lastId
                };

                WriteContactsDatabase(cordovaContactsDatabase);
                RaiseContactsChangedEvent();
            }
            else
            {
                throw CreateCordovaErrorException(ContactsErrorCode.Unknown);
            }
        }

        /// <summary>
        /// Replaces the stored file with an empty database instead of deleting it.
        /// </summary>
        public void RemoveAllContacts()
        {
            var contactsDatabase = ContactsDatabase.CreateEmpty();
            WriteContactsDatabase(contactsDatabase);
            RaiseContactsChangedEvent();
        }

        /// <summary>
        /// Overwrites the user database with the contacts.json shipped in the deployment content
        /// directory. A JSON error is only logged, leaving the existing data and raising no event.
        /// Read failures are not caught here.
        /// </summary>
        public void LoadDefaultContacts()
        {
            var deploymentSimulatorContactsDatabasePath = Path.Combine(WebBrowserResourcesHelper.DeploymentContentDirectory, ContactsDatabaseFileName);
            var contacts = FileSystemHelper.ReadFileAsText(deploymentSimulatorContactsDatabasePath);

            try
            {
                var contactsDatabase = JsonConvert.DeserializeObject<ContactsDatabase>(contacts);
                WriteContactsDatabase(contactsDatabase);
                RaiseContactsChangedEvent();
            }
            catch (JsonException e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// A JSON round trip gives a copy that shares no objects with the source. The Id is cleared
        /// so that TrySave treats the copy as a new contact and assigns the next Id.
        /// </summary>
        public Contact Clone(Contact contact)
        {
            var serializedContact = JsonConvert.SerializeObject(contact);
            var deserializedContant = JsonConvert.DeserializeObject<Contact>(serializedContact);
            deserializedContant.Id = string.Empty;
            return deserializedContant;
        }

        /// <summary>
        /// Writes the contacts as an indented JSON array, not as a database with LastId, which is
        /// the format ImportFromFile parses. Any exception is logged and reported as false.
        /// </summary>
        public bool ExportToFile(string filePath, IEnumerable<Contact> contacts)
        {
            try
            {
                var fileContents = JsonConvert.SerializeObject(contacts, Formatting.Indented);
                FileSystemHelper.WriteAllText(filePath, fileContents);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends the contacts from a JSON array file and gives each one a fresh sequential Id,
        /// ignoring any Id in the file. For example, LastId 5 and two imported contacts give the
        /// Ids "6" and "7" and a LastId of 7. Returns false for a missing file, a parse error or an
        /// empty array. The capacity limit is not checked here.
        /// </summary>
        public bool ImportFromFile(string filePath)
        {
            if (FileSystemHelper.FileExists(filePath))
            {
                var contacts = Enumerable.Empty<Contact>();
                try
                {
                    var fileContents = FileSystemHelper.ReadFileAsText(filePath);
                    contacts = JArray.Parse(fileContents)
                        .ToObject<IEnumerable<Contact>>();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    return false;
                }

                if (contacts.Any())
                {
                    var existingContactsDatabase = ReadContactsDatabase();

                    var lastId = existingContactsDatabase.LastId;
                    var contactsToSerialize = new List<Contact>(existingContactsDatabase.Contacts);
                    foreach (var contact in contacts)
                    {
                        contact.Id = (++lastId).ToString();
                        contactsToSerialize.Add(contact);
                    }

                    var newContactsDatabase = new ContactsDatabase()
                    {
                        Contacts = contactsToSerialize,
                        LastId = lastId
                    };

                    WriteContactsDatabase(newContactsDatabase);
                    RaiseContactsChangedEvent();
                    return true;
                }
            }

            return false;
        }

        private void RaiseContactsChangedEvent()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = ContactsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private bool ContactMatches(Contact contact, IEnumerable<string> searchFields, ContactsFindOptions findOptions)
        {
            // Because && binds tighter than ||, every contact matches when "*" is a search field
            // and the filter is empty; otherwise the decision is left to Contact.Match.
            return searchFields.Contains(AllContactFieldsFilter) && string.IsNullOrEmpty(findOptions.Filter) || contact.Match(findOptions.Filter, searchFields);
        }

        /// <summary>
        /// Migration runs before each read. A missing file, or a file that does not parse (null
        /// from ParseContactsDatabase), both yield an empty database instead of an error.
        /// </summary>
        private ContactsDatabase ReadContactsDatabase()
        {
            EnsureContactsDatabaseMigrated();

            var emptyContactsDatabase = ContactsDatabase.CreateEmpty();

            if (!FileSystemHelper.FileExists(DatabaseFilePath))
            {
                return emptyContactsDatabase;
            }

            var result = ActOnDatabase(() => ParseContactsDatabase(DatabaseFilePath)) ?? emptyContactsDatabase;
            return result;
        }

        private ContactsDatabase ParseContactsDatabase(string databaseFilePath)
        {
            var fileContents = FileSystemHelper.ReadFileAsText(databaseFilePath);
            ContactsDatabase parsedContacts = null;
            try
            {
                // A parse failure shows an error dialog naming the file and is logged, then null
                // is returned so that the caller falls back to an empty database.
                parsedContacts = JsonConvert.DeserializeObject<ContactsDatabase>(fileContents);
            }
            catch (JsonException e)
            {
                MessageDisplayService.ShowErrorMessage(string.Format(Resources.ContactsDatabaseError_JsonParse, databaseFilePath), Resources.ContactsDatabaseError_Caption);
                Logger.LogException(e);
            }

            return parsedContacts;
        }

        private void WriteContactsDatabase(ContactsDatabase contactsDataBaseToWrite)
        {
            // The Func shape of ActOnDatabase forces a return value; the null is discarded and is
            // only there so writes get the same exception mapping as reads.
            ActOnDatabase(
                () =>
                {
                    SaveContactsToFile(DatabaseFilePath, contactsDataBaseToWrite);
                    return null;
                });
        }

        private void SaveContactsToFile(string databaseFilePath, ContactsDatabase contactsDataBase)
        {
            var serializedContacts = JsonConvert.SerializeObject(contactsDataBase, Formatting.Indented);
            FileSystemHelper.WriteAllText(databaseFilePath, serializedContacts);
        }

        /// <summary>
        /// If only the legacy file exists, it is renamed to the new path, and a rename failure
        /// becomes an IO CordovaErrorException. If both exist, the new file wins and the legacy one
        /// is deleted. That delete is not wrapped in the exception mapping.
        /// </summary>
        private void EnsureContactsDatabaseMigrated()
        {
            if (FileSystemHelper.FileExists(LegacyDatabaseFilePath))
            {
                if (!FileSystemHelper.FileExists(DatabaseFilePath))
                {
                    try
                    {
                        FileSystemHelper.Rename(LegacyDatabaseFilePath, DatabaseFilePath);
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                        throw CreateCordovaErrorException(ContactsErrorCode.IO);
                    }
                }
                else
                {
                    FileSystemHelper.Delete(LegacyDatabaseFilePath);
                }
            }
        }

        /// <summary>
        /// Converts ArgumentException, IOException, UnauthorizedAccessException, SecurityException
        /// and NotSupportedException, after logging, into CordovaErrorException with a matching
        /// contacts code. Any other exception type propagates unchanged.
        /// </summary>
        private ContactsDatabase ActOnDatabase(Func<ContactsDatabase> action)
        {
            try
            {
                return action();
            }
            catch (ArgumentException e)
            {
                Logger.LogException(e);
                throw CreateCordovaErrorException(ContactsErrorCode.InvalidArgument);
            }
            catch (IOException e)
            {
                Logger.LogException(e);
                throw CreateCordovaErrorException(ContactsErrorCode.IO);
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LogException(e);
                throw CreateCordovaErrorException(ContactsErrorCode.PermissionDenied);
            }
            catch (SecurityException e)
            {
                Logger.LogException(e);
                throw CreateCordovaErrorException(ContactsErrorCode.PermissionDenied);
            }
            catch (NotSupportedException e)
            {
                Logger.LogException(e);
                throw CreateCordovaErrorException(ContactsErrorCode.NotSupported);
            }
        }

        private CordovaErrorException CreateCordovaErrorException(ContactsErrorCode errorCode)
        {
            return new CordovaErrorException(errorCode);
        }
    }
}
