using System.Configuration;

namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents account configuration element
    /// </summary>
    public class AccountElement : ConfigurationElement, IAccountElement
    {
        /// <summary>
        /// Gets or sets the relative path to account API on the server
        /// </summary>
        [ConfigurationProperty(AccountConstants.AccountPath)]
        public string AccountPath
        {
            // Reads go through the base indexer keyed by the attribute name, so the constant here
            // must match the ConfigurationProperty name above.
            get { return (string)this[AccountConstants.AccountPath]; }
            set { this[AccountConstants.AccountPath] = value; }
        }

        /// <summary>
        /// Gets or sets the server provisioning URL
        /// </summary>
        [ConfigurationProperty(AccountConstants.ProvisioningUrl, IsRequired = true)]
        public string ProvisioningUrl
        {
            // Marked IsRequired, so loading a section whose account element omits this attribute
            // fails during configuration loading instead of returning null here.
            get { return (string)this[AccountConstants.ProvisioningUrl]; }
            set { this[AccountConstants.ProvisioningUrl] = value; }
        }

        /// <summary>
        /// Gets or sets the server provisioning relative path
        /// </summary>
        [ConfigurationProperty(AccountConstants.ProvisioningPath)]
        public string ProvisioningPath
        {
            // Not required; when the attribute is absent the cast yields the property default
            // rather than throwing.
            get { return (string)this[AccountConstants.ProvisioningPath]; }
            set { this[AccountConstants.ProvisioningPath] = value; }
        }
    }
}
