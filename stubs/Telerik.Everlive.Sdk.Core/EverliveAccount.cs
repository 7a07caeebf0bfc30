// Stand-in for the backend data service SDK: the account connection (settings, authorization) that the data
// navigator opens with a master-key token, and the entry point to its metadata handlers.
using System;
using Telerik.Everlive.Sdk.Core.Handlers.Metadata;

namespace Telerik.Everlive.Sdk.Core
{
    public enum AuthorizationStrategy
    {
        None,
        MasterKey
    }

    public class EverliveAccountSettings
    {
        /// <summary>
        /// Host (and optional path) of the service, without scheme.
        /// </summary>
        public string ServiceUrl { get; set; }

        public byte ApiVersion { get; set; }

        public bool UseHttps { get; set; }

        public AuthorizationStrategy AuthorizationStrategy { get; set; }

        public string AuthorizationData { get; set; }

        /// <summary>
        /// scheme://ServiceUrl/v{ApiVersion}/
        /// </summary>
        internal Uri BaseUri
        {
            get
            {
                var scheme = this.UseHttps ? "https" : "http";
                return new Uri(string.Format("{0}://{1}/v{2}/", scheme, this.ServiceUrl.TrimEnd('/'), this.ApiVersion));
            }
        }
    }

    public class EverliveAccount
    {
        public EverliveAccount(EverliveAccountSettings settings)
        {
            this.Settings = settings;
        }

        public EverliveAccountSettings Settings { get; private set; }

        /// <summary>
        /// The metadata of the account's applications.
        /// </summary>
        public AccountHandler WorkWith()
        {
            return new AccountHandler(this.Settings);
        }
    }
}
