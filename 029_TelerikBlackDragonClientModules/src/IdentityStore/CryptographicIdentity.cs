/*
 * Wraps identity records from the store service as ICryptographicIdentity objects. The PEM
 * certificate text is decoded with BouncyCastle and then converted to an X509Certificate2.
 * Identity equality and hashing depend only on the alias, compared ordinally.
 */
namespace Telerik.BlackDragon.Client.Modules.IdentityStore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.X509;
    using Telerik.BlackDragon.Client.Security;
    using Telerik.BlackDragon.Common.Cryptography;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.IdentityStoreService;

    internal class CryptographicIdentity : ICryptographicIdentity
    {
        public string Alias
        {
            get;
            private set;
        }

        public IDictionary<string, string> Attributes
        {
            get;
            private set;
        }

        public X509Certificate2 Certificate
        {
            get;
            private set;
        }

        public SettingsScope SettingsScope
        {
            get;
            private set;
        }

        /// <summary>
        /// The private constructor means instances come only from the FromIdentityData factories.
        /// </summary>
        private CryptographicIdentity()
        {
        }

        internal static CryptographicIdentity FromIdentityData(CryptographicIdentityData identity, SettingsScope scope = SettingsScope.User)
        {
            return new CryptographicIdentity
            {
                Alias = identity.Alias,
                Attributes = identity.Attributes,
                Certificate = ConvertFromBase64(identity.Certificate),
                SettingsScope = scope
            };
        }

        /// <summary>
        /// ToArray makes the conversion eager, so each certificate is decoded once here and not on
        /// every enumeration.
        /// </summary>
        internal static IEnumerable<CryptographicIdentity> FromIdentityData(IEnumerable<CryptographicIdentityData> identities, SettingsScope scope = SettingsScope.User)
        {
            return identities
                .Select(identity => FromIdentityData(identity, scope))
                .ToArray();
        }

        /// <summary>
        /// Alias comparison is ordinal and case-sensitive, so aliases differing only in case are
        /// distinct identities.
        /// </summary>
        public bool Equals(ICryptographicIdentity other)
        {
            return other != null && 
                String.Equals(this.Alias, other.Alias, StringComparison.Ordinal);
        }

        /// <summary>
        /// Objects that are not identities fall back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var identity = obj as ICryptographicIdentity;
            if (identity != null)
            {
                return this.Equals(identity);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// This hash matches Equals, which also depends only on Alias.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Alias.GetHashCode();
        }

        /// <summary>
        /// Returns null for an empty input or a failed PEM decode, so Certificate may be null. A
        /// decoded certificate passes through a .NET X509Certificate before being wrapped as
        /// X509Certificate2.
        /// </summary>
        private static X509Certificate2 ConvertFromBase64(string base64)
        {
            Org.BouncyCastle.X509.X509Certificate certificate;

            if (!String.IsNullOrEmpty(base64) && PemHelper.TryDecode<Org.BouncyCastle.X509.X509Certificate>(base64, out certificate))
            {
                return new X509Certificate2(DotNetUtilities.ToX509Certificate(certificate));
            }

            return null;
        }
    }
}
