/*
 * Locally held general configuration: the server address, a documentation base URL with several
 * documentation paths, a custom-configuration flag and feature elements.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Configuration;

namespace Telerik.Ice.Client.Configuration
{
    public interface IGeneralSection
    {
        string ServerAddress { get; set; }

        string DocumentationUrl { get; set; }

        string DocumentationAppBuilderPath { get; set; }

        string DocumentationScreenBuilderPath { get; set; }

        string DocumentationAppManagerPath { get; set; }

        string DocumentationAnalyticsPath { get; set; }
        
        string DocumentationAppFeedbackPath { get; set; }
        
        string DocumentationBackendServicesPath { get; set; }

        bool SupportsCustomConfigurations { get; set; }

        /// <summary>
        /// Features is read-only, unlike the other members, which all have setters.
        /// </summary>
        IEnumerable<FeatureElement> Features { get; }
    }
}
