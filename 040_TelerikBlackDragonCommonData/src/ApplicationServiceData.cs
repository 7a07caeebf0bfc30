/*
 * Views a case-insensitive string-keyed dictionary as the settings of an application service, with
 * typed properties over two fixed keys. Because keys ignore case, "placeholders" and
 * "Placeholders" refer to the same entry.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System;
    using System.Collections.Generic;

    public class ApplicationServiceData : Dictionary<string, object>
    {
        /// <summary>
        /// Copies any given entries into a new case-insensitive dictionary; a source holding keys
        /// that differ only by case makes the base constructor throw.
        /// </summary>
        public ApplicationServiceData(IDictionary<string, object> dictionary = null)
            : base(dictionary ?? new Dictionary<string, object>(), StringComparer.InvariantCultureIgnoreCase)
        {
        }

        public string Type
        {
            get
            {
                string value;
                // A missing key, or a failure reported by TryGetValueAndCast, returns null instead
                // of throwing.
                if (!this.TryGetValueAndCast("ApplicationServiceType", out value))
                {
                    return null;
                }

                return value;
            }

            set
            {
                this["ApplicationServiceType"] = value;
            }
        }

        public IDictionary<string, string> Placeholders
        {
            get
            {
                IDictionary<string, string> value;
                if (!this.TryGetValueAndCast("Placeholders", out value))
                {
                    return null;
                }

                return value;
            }

            set
            {
                this["Placeholders"] = value;
            }
        }
    }
}
