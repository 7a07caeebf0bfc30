/*
 * Contract for an identifiable purpose of a cryptographic identity, giving display data, an
 * optional minimum expiration date, and validation of generation data.
 */
using System;
using Telerik.BlackDragon.Common.Data.IdentityStoreService;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Security
{
    public interface ICryptographicIdentityPurpose : IIdentifiable
    {
        string DisplayName { get; }

        string ImageUri { get; }

        DateTime? MinimumExpirationDate { get; }

        PurposeValidationResult Validate(IdentityGenerationData identityGenerationData);
    }
}
