/*
 * Maps the general configuration section onto typed properties. Each property reads and writes the
 * base ConfigurationSection's value store under the attribute name held in its constant, so
 * renaming a constant changes the attribute expected in the config file. Only serverAddress is
 * required. The explicit IGeneralSection.Features exposes the features collection as a sequence of
 * FeatureElement.
 */
namespace Telerik.Ice.Client.Configuration
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    using Telerik.BlackDragon.Common.Configuration;

    public class GeneralSection : ConfigurationSection, IGeneralSection
    {
        /// <summary>
        /// Each constant is used both in its ConfigurationProperty attribute and in the indexer, so
        /// the declared name and the stored key match.
        /// </summary>
        private const string ServerAddressPropertyName = "serverAddress";
        private const string DocumentationUrlPropertyName = "documentationUrl";

        private const string DocumentationAppBuilderPathPropertyName = "documentationAppBuilderPath";
        private const string DocumentationScreenBuilderPathPropertyName = "documentationScreenBuilderPath";
        private const string DocumentationAppManagerPathPropertyName = "documentationAppManagerPath";
        private const string DocumentationAnalyticsPathPropertyName = "documentationAnalyticsPath";
        private const string DocumentationAppFeedbackPathPropertyName = "documentationAppFeedbackPath";
        private const string DocumentationBackendServicesPathPropertyName = "documentationBackendServicesPath";

        private const string SupportsCustomConfigurationsPropertyName = "supportsCustomConfigurations";
        private const string FeaturesCollectionName = "features";

        /// <summary>
        /// IsRequired makes loading fail with a configuration error when the attribute is missing.
        /// </summary>
        [ConfigurationProperty(ServerAddressPropertyName, IsRequired = true)]
        public string ServerAddress
        {
            get
            {
                return (string)base[ServerAddressPropertyName];
            }

            // Setters write into the section's value store. On a read-only section, such as one
            // returned by ConfigurationManager.GetSection, the indexer throws.
            set
            {
                base[ServerAddressPropertyName] = value;
            }
        }

        /// <summary>
        /// This property is not required; when the attribute is absent, the getter returns the
        /// property's default value.
        /// </summary>
        [ConfigurationProperty(DocumentationUrlPropertyName)]
        public string DocumentationUrl
        {
            get
            {
                return (string)base[DocumentationUrlPropertyName];
            }

            set
            {
                base[DocumentationUrlPropertyName] = value;
            }
        }

        /// <summary>
        /// The documentation path properties follow the same pattern, with one optional attribute
        /// each.
        /// </summary>
        [ConfigurationProperty(DocumentationAppBuilderPathPropertyName)]
        public string DocumentationAppBuilderPath
        {
            get
            {
                return (string)base[DocumentationAppBuilderPathPropertyName];
            }

            set
            {
                base[DocumentationAppBuilderPathPropertyName] = value;
            }
        }

        [ConfigurationProperty(DocumentationScreenBuilderPathPropertyName)]
        public string DocumentationScreenBuilderPath
        {
            get
            {
                return (string)base[DocumentationScreenBuilderPathPropertyName];
            }

            set
            {
                base[DocumentationScreenBuilderPathPropertyName] = value;
            }
        }

        [ConfigurationProperty(DocumentationAppManagerPathPropertyName)]
        public string DocumentationAppManagerPath
        {
            get
            {
                return (string)base[DocumentationAppManagerPathPropertyName];
            }

            set
            {
                base[DocumentationAppManagerPathPropertyName] = value;
            }
        }

        [ConfigurationProperty(DocumentationAnalyticsPathPropertyName)]
        public string DocumentationAnalyticsPath
        {
            get
            {
                return (string)base[DocumentationAnalyticsPathPropertyName];
            }

            set
            {
                base[DocumentationAnalyticsPathPropertyName] = value;
            }
        }

        [ConfigurationProperty(DocumentationAppFeedbackPathPropertyName)]
        public string DocumentationAppFeedbackPath
        {
            get
            {
                return (string)base[DocumentationAppFeedbackPathPropertyName];
            }

            set
            {
                base[DocumentationAppFeedbackPathPropertyName] = value;
            }
        }

        [ConfigurationProperty(DocumentationBackendServicesPathPropertyName)]
        public string DocumentationBackendServicesPath
        {
            get
            {
                return (string)base[DocumentationBackendServicesPathPropertyName];
            }

            set
            {
                base[DocumentationBackendServicesPathPropertyName] = value;
            }
        }

        /// <summary>
        /// The unboxing cast needs a bool. For an absent attribute, the configuration system
        /// supplies the type's default, false.
        /// </summary>
        [ConfigurationProperty(SupportsCustomConfigurationsPropertyName)]
        public bool SupportsCustomConfigurations
        {
            get
            {
                return (bool)base[SupportsCustomConfigurationsPropertyName];
            }

            set
            {
                base[SupportsCustomConfigurationsPropertyName] = value;
            }
        }

        /// <summary>
        /// The nested features element is read as a FeaturesCollection, whose element type is
        /// defined by that class.
        /// </summary>
        [ConfigurationProperty(FeaturesCollectionName)]
        public FeaturesCollection Features
        {
            get
            {
                return (FeaturesCollection)base[FeaturesCollectionName];
            }
            set
            {
                base[FeaturesCollectionName] = value;
            }
        }

        /// <summary>
        /// An explicit interface implementation: callers going through IGeneralSection get a typed
        /// sequence, and OfType skips any item that is not a FeatureElement.
        /// </summary>
        IEnumerable<FeatureElement> IGeneralSection.Features
        {
            get
            {
                // The query is lazy, so it shows the collection's contents at enumeration time.
                return this.Features.OfType<FeatureElement>();
            }
        }
    }
}
