/*
 * Plain data describing one provisioning profile, with its identifiers, type, expiry, certificates
 * and devices.
 */
namespace Telerik.BlackDragon.Common.Data.MobileService
{
	using System;
	using System.Collections.Generic;
    using System.Linq;

    public class ProvisionData
    {
        public ProvisionData()
        {
            // ApplicationGroups starts as an empty sequence, so callers can enumerate it without a
            // null check. The array properties get no default and stay null until set.
            this.ApplicationGroups = Enumerable.Empty<string>();
        }

		public Guid Identifier { get; set; }

		public string Name { get; set; }

		public string ApplicationIdentifierPrefix { get; set; }

		public string ApplicationIdentifier { get; set; }

		public ProvisionType ProvisionType { get; set; }

		public DateTime ExpirationDate { get; set; }

        public string[] Certificates { get; set; }

		public string[] ProvisionedDevices { get; set; }

        public IEnumerable<string> ApplicationGroups { get; set; }
	}
}
