/*
 * Declares a key-identity purpose for signing Google Play apps and exports it through MEF as an
 * ICryptographicIdentityPurpose. Validate rejects any identity whose end date is not later than
 * the GooglePlayBefore cutoff, and passes every other identity on to the base checks.
 * MinimumExpirationDate gives the earliest date that passes this rule.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Common.Data.IdentityStoreService;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    [Export(typeof(ICryptographicIdentityPurpose))]
    public class GooglePlayPurpose : CryptographicIdentityPurposeBase
    {
        internal static readonly DateTime GooglePlayBefore = new DateTime(2033, 10, 22);

        public GooglePlayPurpose()
            : base(Identitifier)
        {
        }

        public const string Identitifier = "GooglePlay";

        public override string ImageUri
        {
            get
            {
                return "/Telerik.BlackDragon.Client.Mobile.Android;component/Resources/googlePlay.png";
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Google Play";
            }
        }

        public override DateTime? MinimumExpirationDate
        {
            get
            {
                // One day past the cutoff. Because Validate rejects an end date equal to the
                // cutoff, the next day is the first whole date that passes.
                return GooglePlayBefore.AddDays(1);
            }
        }

        public override PurposeValidationResult Validate(IdentityGenerationData identityGenerationData)
        {
            // The comparison is <=, so an end date exactly at the cutoff's midnight fails and any
            // later moment passes. The base rules only run once this check succeeds.
            if (identityGenerationData.EndDate <= GooglePlayBefore)
            {
                var message = string.Format("The key used to sign an application for the Google Play store must have a validity period ending after {0}.", GooglePlayBefore);
                return new PurposeValidationResult(message);
            }

            return base.Validate(identityGenerationData);
        }
    }
}
