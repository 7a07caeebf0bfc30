/*
 * Turns CertificateRequestData records from the identity store service into read-only
 * ICertificateRequest objects that compare by UniqueName, ignoring case. The private constructor
 * and private setters mean the two FromRequestData factories are the only way to build one, and
 * the values cannot change afterwards.
 */
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Common.Data.IdentityStoreService;

namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents <see cref="CertificateRequestData"/> implementation of <see cref="ICertificateRequest" />
    /// </summary>
    public class CertificateRequest : ICertificateRequest, IEquatable<ICertificateRequest>
    {
        public string Subject
        {
            get;
            private set;
        }

        public string UniqueName
        {
            get;
            private set;
        }

        private CertificateRequest()
        {
        }

        internal static CertificateRequest FromRequestData(CertificateRequestData request)
        {
            return new CertificateRequest
            {
                Subject = request.Subject,
                UniqueName = request.UniqueName,
            };
        }

        internal static IEnumerable<CertificateRequest> FromRequestData(IEnumerable<CertificateRequestData> requests)
        {
            // ToArray runs the projection once, straight away, so enumerating the result several
            // times does not rebuild the objects.
            return requests.Select(FromRequestData).ToArray();
        }

        public bool Equals(ICertificateRequest other)
        {
            // Subject plays no part here, so "AB12" and "ab12" are equal even with different
            // subjects. Expects a non-null other whose UniqueName is set.
            return UniqueName.Equals(other.UniqueName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            var certificateRequest = obj as ICertificateRequest;
            if (certificateRequest != null)
            {
                return this.Equals(certificateRequest);
            }

            // Reached for null and for any non-ICertificateRequest. Reference equality is always
            // false here, since this instance is itself an ICertificateRequest.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // This hash ignores case like Equals, so names differing only in case hash alike.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.UniqueName);
        }
    }
}
