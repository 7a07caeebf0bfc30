/*
 * Views a case-insensitive string-keyed dictionary as an application record, with typed properties
 * over the keys id, accountId, name, description and type. Each string getter passes string.Empty
 * as the fallback for a missing key, and the Type property stores the enum by name and reads it
 * back with a Hybrid fallback.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System;
    using System.Collections.Generic;

    public class TapApplication : Dictionary<string, object>
    {
        /// <summary>
        /// The given entries are copied into a new case-insensitive dictionary, so "ID" and "id"
        /// address the same value.
        /// </summary>
        public TapApplication(IDictionary<string, object> dictionary = null)
            : base(dictionary ?? new Dictionary<string, object>(), StringComparer.InvariantCultureIgnoreCase)
        {
        }

        public string Id
        {
            get
            {
                // The cast throws InvalidCastException if the entry holds a value that is not a
                // string.
                return (string)this.GetValueOrDefault("id", string.Empty);
            }

            set
            {
                this["id"] = value;
            }
        }

        public string AccountId
        {
            get
            {
                return (string)this.GetValueOrDefault("accountId", string.Empty);
            }

            set
            {
                this["accountId"] = value;
            }
        }

        public string Name
        {
            get
            {
                return (string)this.GetValueOrDefault("name", string.Empty);
            }

            set
            {
                this["name"] = value;
            }
        }

        public string Description
        {
            get
            {
                return (string)this.GetValueOrDefault("description", string.Empty);
            }

            set
            {
                this["description"] = value;
            }
        }

        public ApplicationType Type
        {
            get
            {
                var applicationTypeString = (string)this.GetValueOrDefault("type", string.Empty);
                ApplicationType applicationType;
                // Enum.TryParse here is case-sensitive and also accepts numeric strings; an empty
                // or unknown name falls back to Hybrid, so a missing "type" reads as Hybrid.
                if (!Enum.TryParse(applicationTypeString, out applicationType))
                {
                    applicationType = ApplicationType.Hybrid;
                }

                return applicationType;
            }

            set
            {
                // Stored as the enum name, for example "Native", which the getter parses back.
                this["type"] = value.ToString();
            }
        }
    }
}
