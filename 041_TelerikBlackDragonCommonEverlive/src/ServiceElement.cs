using System;
using System.Configuration;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents service configuration element
    /// </summary>
    public class ServiceElement : ConfigurationElement, IServiceElement
    {
        /// <summary>
        /// Gets or sets the Everlive service host
        /// </summary>
        [JsonProperty(ServiceConstants.ServiceHost)]
        [ConfigurationProperty(ServiceConstants.ServiceHost, IsRequired = true)]
        public string ServiceHost
        {
            // Required; a service element without this attribute makes the section fail to load.
            get { return (string)this[ServiceConstants.ServiceHost]; }
            set { this[ServiceConstants.ServiceHost] = value; }
        }
        
        /// <summary>
        /// Gets or sets the Everlive service schema
        /// </summary>
        [JsonProperty(ServiceConstants.ServiceSchema)]
        [ConfigurationProperty(ServiceConstants.ServiceSchema, IsRequired = true)]
        public string ServiceSchema
        {
            // Required, yet any string is accepted; UseHttp and UseHttps below are the only
            // interpretation shown, and both return false for other values.
            get { return (string)this[ServiceConstants.ServiceSchema]; }
            set { this[ServiceConstants.ServiceSchema] = value; }
        }
        
        /// <summary>
        /// Gets or sets the Everlive API version
        /// </summary>
        [JsonProperty(ServiceConstants.ApiVersion)]
        [ConfigurationProperty(ServiceConstants.ApiVersion, IsRequired = true)]
        public byte ApiVersion
        {
            // Declared as byte, so the configuration system converts the attribute text and
            // rejects values outside 0 to 255 when it loads.
            get { return (byte)this[ServiceConstants.ApiVersion]; }
            set { this[ServiceConstants.ApiVersion] = value; }
        }
    }
    
    /// <summary>
    /// Provides extension methods to <see cref="ServiceElement"/> instances
    /// </summary>
    public static class ServiceElementExtensions
    {
        /// <summary>
        /// Determines whether the service element is configured for HTTP communication
        /// </summary>
        /// <param name="serviceElement">Instance of type <see cref="ServiceElement"/></param>
        /// <returns>True if HTTP is used, false otherwise</returns>
        public static bool UseHttp(this IServiceElement serviceElement)
        {
            // The comparison is case-insensitive, so "HTTP" also matches. A null schema returns
            // false rather than throwing.
            return string.Equals(serviceElement.ServiceSchema, "http", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether the service element is configured for HTTPS communication
        /// </summary>
        /// <param name="serviceElement">Instance of type <see cref="ServiceElement"/></param>
        /// <returns>True if HTTPS is used, false otherwise</returns>
        public static bool UseHttps(this IServiceElement serviceElement)
        {
            // Exact, case-insensitive match on "https"; this is not a prefix test, so "https" does
            // not make UseHttp true.
            return string.Equals(serviceElement.ServiceSchema, "https", StringComparison.OrdinalIgnoreCase);
        }
    }
}
