using System.Configuration;

namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents configuration section for connection to the Backend Services
    /// </summary>
    public class EverliveSection : ConfigurationSection, IEverliveSection
    {
        /// <summary>
        /// Gets or sets the service configuration element
        /// </summary>
        [ConfigurationProperty(EverliveConstants.ServiceElement)]
        public ServiceElement ServiceElement
        {
            // Child elements are keyed by element name; renaming the constant changes the XML
            // element the section expects.
            get { return (ServiceElement)this[EverliveConstants.ServiceElement]; }
            set { this[EverliveConstants.ServiceElement] = value; }
        }
        
        /// <summary>
        /// Gets or sets the account configuration element
        /// </summary>
        [ConfigurationProperty(EverliveConstants.AccountElement)]
        public AccountElement AccountElement
        {
            // The account element holds a required attribute, so an account element without
            // provisioningUrl makes the whole section fail to load.
            get { return (AccountElement)this[EverliveConstants.AccountElement]; }
            set { this[EverliveConstants.AccountElement] = value; }
        }

        /// <summary>
        /// Gets or sets the portal configuration element
        /// </summary>
        [ConfigurationProperty(EverliveConstants.PortalElement)]
        public PortalElement PortalElement
        {
            get { return (PortalElement)this[EverliveConstants.PortalElement]; }
            set { this[EverliveConstants.PortalElement] = value; }
        }

        /// <summary>
        /// Explicit implementation exposes the concrete element through the read-only interface,
        /// letting callers depend on IEverliveSection without System.Configuration setters.
        /// </summary>
        IServiceElement IEverliveSection.ServiceElement
        {
            get { return this.ServiceElement; }
        }

        /// <summary>
        /// Returns the same instance as the public property, so changes made through the setter are
        /// visible here.
        /// </summary>
        IAccountElement IEverliveSection.AccountElement
        {
            get { return this.AccountElement; }
        }

        /// <summary>
        /// Callers of the portal URL extensions usually reach the element through this member.
        /// </summary>
        IPortalElement IEverliveSection.PortalElement
        {
            get { return this.PortalElement; }
        }
    }
}
