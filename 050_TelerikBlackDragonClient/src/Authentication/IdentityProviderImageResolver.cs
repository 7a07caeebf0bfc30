/*
 * Maps an identity provider name to the pack path of its logo image stored in the extension
 * assembly, and is exported through MEF as the image resolver.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Models;

namespace Telerik.BlackDragon.Client.Authentication
{
    [Export(typeof(IIdentityProviderImageResolver))]
    internal class IdentityProviderImageResolver : IIdentityProviderImageResolver
    {
        /// <summary>
        /// One static table shared by every instance; keys use the default case-sensitive comparer,
        /// so "Google" finds the Google logo path but "google" finds nothing.
        /// </summary>
        private static readonly IDictionary<string, string> imageUrls = new Dictionary<string, string>
                                                                            {
                                                                                { "Facebook", "/Telerik.BlackDragon.SelnoRex;component/Authentication/Resources/Facebook.png" },
                                                                                { "Google", "/Telerik.BlackDragon.SelnoRex;component/Authentication/Resources/Google.png" },
                                                                                { "LiveID", "/Telerik.BlackDragon.SelnoRex;component/Authentication/Resources/LiveID.png" },
                                                                                { "Telerik", "/Telerik.BlackDragon.SelnoRex;component/Authentication/Resources/Telerik.png" },
                                                                                { "Yahoo", "/Telerik.BlackDragon.SelnoRex;component/Authentication/Resources/Yahoo.png" }
                                                                            };

        public string GetImageUrl(string providerName)
        {
            // A name that is not in the table returns the default value, null, instead of
            // throwing, so callers must handle a provider that has no image.
            return imageUrls.GetValueOrDefault(providerName);
        }
    }
}
