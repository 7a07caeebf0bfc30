/*
 * Interface for metadata on exported platform item view models, combining page-item, ordering,
 * identity and device-platform metadata with three extra values.
 */
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard
{
    public interface IPlatformItemViewModelMetadata : IPageItemViewModelMetadata, IOrderable, IIdentifiable, IDevicePlatformMetadata
    {
        string FeatureIdentifier { get; }

        bool IsDefault { get; }

        bool IsNew { get; }
    }
}
