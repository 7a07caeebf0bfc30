using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    /// <summary>
    /// Represents an iOS developer provision.
    /// </summary>
    public class Provision : IEquatable<Provision>
    {
        /// <summary>
        /// The unique provision identifier.
        /// </summary>
        public Guid Identifier { get; private set; }

        /// <summary>
        /// The provision name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The application identifier prefix.
        /// </summary>
        public string ApplicationIdentifierPrefix { get; private set; }

        /// <summary>
        /// The application identifier.
        /// </summary>
        public string ApplicationIdentifier { get; private set; }

        /// <summary>
        /// The type of the provision.
        /// </summary>
        public ProvisionType ProvisionType { get; private set; }

        /// <summary>
        /// The date this provision will expire.
        /// </summary>
        public DateTime ExpirationDate { get; private set; }

        /// <summary>
        /// The certificates this provision is signed with when building an application.
        /// </summary>
        public IEnumerable<X509Certificate2> Certificates { get; private set; }

        /// <summary>
        /// The list of explicitly provisioned devices.
        /// </summary>
        /// <value><see cref="IEnumerable<string>"/> with all explicitly provisioned devices. Empty collection is available if the provision is for wildcard identifier.</value>
        /// <remarks>This is the list of device identifiers that will be able to install and run an application build with this provision.
        /// An empty collection means that this is a wildcard provision (i.e. not explicitly provisioned for any devices).</remarks>
        public IEnumerable<string> ProvisionedDevices { get; private set; }
        /// <summary>
        /// The settings scope the provision was loaded from; FromProvisionData uses User when none
        /// is given.
        /// </summary>
        public SettingsScope SettingsScope { get; private set; }

        /// <summary>
        /// Instances are built only through FromProvisionData, so the properties stay fixed after
        /// construction.
        /// </summary>
        private Provision()
        {
        }

        #region IEquatable<Provision> Members

        /// <summary>
        /// Determines whether two <see cref="Provision"/> instances are equal.
        /// </summary>
        /// <param name="other">The <see cref="Provision"/> to compare this instance to.</param>
        /// <returns><c>true</c> if the specified <see cref="Provision"/> is equal to the current instance; otherwise, <c>false</c>.</returns>
        public bool Equals(Provision other)
        {
            // A null argument is never equal, so a cast that fails in Equals(object) also gives
            // false.
            if (other != null)
            {
                // Equality rests only on Identifier, so two provisions with the same identifier
                // are equal even if their other data differs.
                return other.Identifier.Equals(this.Identifier);
            }

            return false;
        }

        #endregion

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Provision);
        }

        /// <summary>
        /// This hashes the same Identifier that Equals compares, so equal provisions always land in
        /// the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Identifier.GetHashCode();
        }

        #region Factory methods

        /// <summary>
        /// The certificates are copied to an array once, so later enumeration does not call
        /// GetX509Certificates again. A null device list becomes an empty sequence, which marks a
        /// wildcard provision.
        /// </summary>
        internal static Provision FromProvisionData(ProvisionData provision, SettingsScope scope = SettingsScope.User)
        {
            return new Provision()
            {
                Identifier = provision.Identifier,
                Name = provision.Name,
                ApplicationIdentifierPrefix = provision.ApplicationIdentifierPrefix,
                ApplicationIdentifier = provision.ApplicationIdentifier,
                ProvisionType = provision.ProvisionType,
                ExpirationDate = provision.ExpirationDate,
                Certificates = provision.GetX509Certificates().ToArray(),
                ProvisionedDevices = provision.ProvisionedDevices ?? Enumerable.Empty<string>(),
                SettingsScope = scope
            };
        }

        /// <summary>
        /// ToArray makes the conversion run now, so every item is converted once and with the given
        /// scope.
        /// </summary>
        internal static IEnumerable<Provision> FromProvisionData(IEnumerable<ProvisionData> provisions, SettingsScope scope = SettingsScope.User)
        {
            return provisions.Select(provision => FromProvisionData(provision, scope)).ToArray();
        }

        #endregion
    }
}
