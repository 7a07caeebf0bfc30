/*
 * Read-only general configuration from the remote side: service addresses, address formats, an
 * analytics account code, an on-premise flag, and an image generation size limit in MB.
 */
namespace Telerik.Ice.Client.Configuration
{
    public interface IRemoteGeneralSection
    {
        string TapApiAddress { get; }

        string AnalyticsAccountCode { get; }

        string PluginMarketPlaceAddress { get; }

        bool IsOnPremise { get; }

        string MobileTestingPortalAddress { get; }

        string PluginMarketPlaceDownloadRegisterAddressFormat { get; }
        
        string MobileTestingPortalAddressFormat { get; }
        
        int MaxAllowedImageGenerationSizeMB { get; }

        string AppFeedbackApiAddress { get; }
    }
}
