/*
 * Describes a stored identity: alias, attribute pairs, certificate as a string, thumbprint and
 * expiration date, with no behavior of its own.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data.IdentityStoreService
{
    public class CryptographicIdentityData
    {
        public string Alias { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public string Certificate { get; set; }
        public string Thumbprint { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
