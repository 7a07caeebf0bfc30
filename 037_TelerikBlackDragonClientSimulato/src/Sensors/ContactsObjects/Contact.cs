/*
 * Models a Cordova contact as JSON-mapped public fields, with helpers that prepare it for storage
 * and search. InitializeEmptyProperties fills null parts with empty objects, and
 * ClearEmptyProperties turns empty collections back into null. RemoveEmptyCollectionItems drops
 * entries that have no value, and ClearFieldsNotInSearchFields trims a contact down to the
 * requested fields. The trimming and the item cleanup walk fields through the base class's
 * GetFields, so they see only fields that carry a JsonProperty attribute.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class Contact : ContactsObjectBase
    {
        /// <summary>
        /// ClearFieldsNotInSearchFields keeps the id field whatever fields are requested.
        /// </summary>
        private const string IdJsonPropertyName = "id";

        [JsonProperty(IdJsonPropertyName)]
        public string Id;

        [JsonProperty("displayName")]
        public string DisplayName;

        [JsonProperty("name")]
        public ContactName Name;

        [JsonProperty("nickname")]
        public string Nickname;

        [JsonProperty("phoneNumbers")]
        public ContactsObjectCollection<ContactField> PhoneNumbers;

        [JsonProperty("emails")]
        public ContactsObjectCollection<ContactField> Emails;

        [JsonProperty("addresses")]
        public ContactsObjectCollection<ContactAddress> Addresses;

        [JsonProperty("ims")]
        public ContactsObjectCollection<ContactField> InstantMessengers;

        [JsonProperty("organizations")]
        public ContactsObjectCollection<ContactOrganization> Organizations;

        /// <summary>
        /// Milliseconds since the 1970 epoch; the Birthday property converts it to and from a local
        /// DateTime.
        /// </summary>
        [JsonProperty("birthday")]
        public double? BirthdayRaw;

        [JsonIgnore]
        public DateTime? Birthday
        {
            get
            {
                if (this.BirthdayRaw == null)
                {
                    return null;
                }

                // The epoch has unspecified kind, which ToLocalTime treats as UTC. For example,
                // 86400000 becomes one day after the epoch, expressed in local time.
                return new DateTime(1970, 1, 1).AddMilliseconds(this.BirthdayRaw.Value).ToLocalTime();
            }
            set
            {
                // The value is measured from the epoch converted to local time, so a local
                // DateTime one day after that local epoch stores 86400000.
                this.BirthdayRaw = value == null
                    ? null
                    : value.Value.Subtract(new DateTime(1970, 1, 1).ToLocalTime()).TotalMilliseconds;
            }
        }

        [JsonProperty("note")]
        public string Note;

        [JsonProperty("photos")]
        public ContactsObjectCollection<ContactField> Photos;

        [JsonProperty("categories")]
        public ContactsObjectCollection<ContactField> Categories;

        [JsonProperty("urls")]
        public ContactsObjectCollection<ContactField> Urls;

        /// <summary>
        /// Replaces each null part with an empty one so callers can add to collections without null
        /// checks; values already present are left as they are.
        /// </summary>
        public void InitializeEmptyProperties()
        {
            this.Name = this.Name ?? new ContactName();
            this.PhoneNumbers = this.PhoneNumbers ?? new ContactsObjectCollection<ContactField>();
            this.Emails = this.Emails ?? new ContactsObjectCollection<ContactField>();
            this.Addresses = this.Addresses ?? new ContactsObjectCollection<ContactAddress>();
            this.InstantMessengers = this.InstantMessengers ?? new ContactsObjectCollection<ContactField>();
            this.Organizations = this.Organizations ?? new ContactsObjectCollection<ContactOrganization>();
            this.Photos = this.Photos ?? new ContactsObjectCollection<ContactField>();
            this.Categories = this.Categories ?? new ContactsObjectCollection<ContactField>();
            this.Urls = this.Urls ?? new ContactsObjectCollection<ContactField>();
        }

        /// <summary>
        /// Every collection must be non-null, for example after InitializeEmptyProperties, because
        /// Count is read directly; Name is not touched.
        /// </summary>
        public void ClearEmptyProperties()
        {
            this.PhoneNumbers = this.PhoneNumbers.Count == 0 ? null : this.PhoneNumbers;
            this.Emails = this.Emails.Count == 0 ? null : this.Emails;
            this.Addresses = this.Addresses.Count == 0 ? null : this.Addresses;
            this.InstantMessengers = this.InstantMessengers.Count == 0 ? null : this.InstantMessengers;
            this.Organizations = this.Organizations.Count == 0 ? null : this.Organizations;
            this.Photos = this.Photos.Count == 0 ? null : this.Photos;
            this.Categories = this.Categories.Count == 0 ? null : this.Categories;
            this.Urls = this.Urls.Count == 0 ? null : this.Urls;
        }

        public void ClearFieldsNotInSearchFields(IEnumerable<string> searchFields)
        {
            // Example: searchFields ["displayName"] keeps id and displayName, and sets name,
            // phoneNumbers, birthday and the other mapped fields to null.
            var fieldsExceptId =
                this.GetFields()
                    .Where(f => f.JsonPropertyName != IdJsonPropertyName && !searchFields.Contains(f.JsonPropertyName));
            foreach (var field in fieldsExceptId)
            {
                field.Field = null;
            }
        }

        public void RemoveEmptyCollectionItems()
        {
            // OfType skips null fields and also the address and organization collections, so only
            // ContactField collections such as phone numbers and emails are cleaned.
            var nonEmptyCollections =
                this.GetFields()
                    .Select(f => f.Field)
                    .OfType<ContactsObjectCollection<ContactField>>();

            foreach (var collection in nonEmptyCollections)
            {
                // An entry whose value is null or empty is removed, such as a phone number that
                // has only a type.
                collection.RemoveAll(f => string.IsNullOrEmpty(f.Value));
            }
        }
    }
}
