/*
 * Stores a purpose on identity generation data and later finds it again on the issued identity,
 * through one attribute key that both methods share. SetPurpose writes the purpose identifier
 * under that key. TryGetPurpose reads the identifier back and matches it against the candidate
 * purposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Common.Configuration;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public static class CryptographicIdentityPurposeExtensions
{
    /// <summary>
    /// The attribute key used for both writing and reading. Changing it stops TryGetPurpose from
    /// finding purposes that were stored under the old key.
    /// </summary>
    private const string WelmelinPurposeIdentifier = "2.9.1.1.1.1.1.1.1";

    public static bool TryGetPurpose(this ICryptographicIdentity identity, IEnumerable<ICryptographicIdentityPurpose> purposes, out ICryptographicIdentityPurpose purpose)
    {
        purpose = null;

        string purposeIdentifier;
        if(identity.Attributes.TryGetValue(WelmelinPurposeIdentifier, out purposeIdentifier))
        {
            // The comparison is ordinal, so it is case-sensitive. If several candidates share the
            // stored identifier, the first one in enumeration order is returned.
            ICryptographicIdentityPurpose foundPurpose = purposes.FirstOrDefault(p => string.Equals(p.Identifier, purposeIdentifier, StringComparison.Ordinal));
            if(foundPurpose != null)
            {
                purpose = foundPurpose;
                return true;
            }
        }

        return false;
    }

    public static void SetPurpose(this Telerik.BlackDragon.Common.Data.IdentityStoreService.IdentityGenerationData generationData, ICryptographicIdentityPurpose purpose)
    {
        generationData.Attributes.Add(WelmelinPurposeIdentifier, purpose.Identifier);
    }
}
