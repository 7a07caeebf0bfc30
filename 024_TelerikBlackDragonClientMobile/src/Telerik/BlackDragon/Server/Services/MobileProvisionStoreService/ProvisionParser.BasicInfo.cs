using System;
using System.Linq;
using CE.iPhone.PList;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Server.Services.MobileProvisionStoreService
{
    internal static partial class ProvisionParser
    {
        /// <summary>
        /// Reads the profile's own keys: its UUID, name, expiry and team prefix (the first entry of
        /// ApplicationIdentifierPrefix, which ParseEntitlements strips from the app identifier).
        /// </summary>
        private static void ParseBasicInfo(PListDict rootDict, ProvisionData provision)
        {
            provision.Identifier = Guid.Parse((string)(rootDict["UUID"] as PListString));
            provision.Name = (string)(rootDict["Name"] as PListString);
            provision.ExpirationDate = (DateTime)(rootDict["ExpirationDate"] as PListDate);
            provision.ApplicationIdentifierPrefix = (string)((rootDict["ApplicationIdentifierPrefix"] as PListArray).Cast<PListString>().First());
        }
    }
}
