/*
 * Describes an account tenant as a data contract with id, name, two expiration dates, edition,
 * status, project slots, license and named feature flags. Extensions check expiry, features and
 * the slot limit against that state, and Validate requires defined license and status values and a
 * non-empty Id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Telerik.BlackDragon.Common.Data.EverliveService;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract]
    public class Tenant
    {
        /// <summary>
        /// Feature names are matched ignoring case, so "releasebuilds" and "ReleaseBuilds" are the
        /// same key.
        /// </summary>
        private readonly Dictionary<string, bool> features = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Slot counts at or above this value count as unlimited.
        /// </summary>
        public const int UnlimitedProjectSlots = 100000;

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "expSoft")]
        public DateTime ExpirationUtcSoft { get; set; }

        [DataMember(Name = "expStrict")]
        public DateTime ExpirationUtcStrict { get; set; }

        [Obsolete("It should be used only in old VSE version.")]
        [DataMember(Name = "edition")]
        public EditionType AppBuilderEditionType { get; set; }

        [DataMember(Name = "editionType")]
        public string EditionType { get; set; }

        [DataMember(Name = "status")]
        public TenantStatus Status { get; set; }

        [DataMember(Name = "projectSlots")]
        public int ProjectSlots { get; set; }

        [DataMember(Name = "license")]
        [JsonConverter(typeof (StringEnumConverter))]
        public LicenseType LicenseType { get; set; }

        [DataMember(Name = "features")]
        public IDictionary<string, bool> Features
        {
            get { return features; }
        }

        public bool Validate()
        {
            // A status or license cast from a number outside its enum fails this check.
            return Enum.IsDefined(typeof (LicenseType), LicenseType) &&
                   Enum.IsDefined(typeof (TenantStatus), Status) &&
                   !String.IsNullOrEmpty(Id);
        }
    }

    public static class TenantExtensions
    {
        public static bool IsExpired(this Tenant tenant)
        {
            // Strict expiry uses ExpirationUtcStrict, while the soft check below uses
            // ExpirationUtcSoft; the two dates are checked independently.
            return tenant.ExpirationUtcStrict < DateTime.UtcNow;
        }

        public static bool IsSoftExpired(this Tenant tenant)
        {
            return tenant.ExpirationUtcSoft < DateTime.UtcNow;
        }

        public static TimeSpan TimeToExpiration(this Tenant tenant)
        {
            // The result is negative once the strict date has passed.
            return tenant.ExpirationUtcStrict - DateTime.UtcNow;
        }

        public static bool CanPublishToiTunesConnect(this Tenant tenant)
        {
            return tenant.Features.GetValueOrDefault("PublishToStore");
        }

        public static bool CanBuildInRelease(this Tenant tenant)
        {
            return tenant.Features.GetValueOrDefault("ReleaseBuilds");
        }

        public static bool CanCreateUnlimitedProjects(this Tenant tenant)
        {
            // For example, 100000 slots give true and 99999 give false.
            return tenant.ProjectSlots >= Tenant.UnlimitedProjectSlots;
        }
    }
}
