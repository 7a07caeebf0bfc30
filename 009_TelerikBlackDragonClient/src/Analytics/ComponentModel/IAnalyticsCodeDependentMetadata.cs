/*
 * Declares a one-flag metadata contract whose IsAnalyticsDependent value is annotated to default
 * to false.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Analytics.ComponentModel
{
    public interface IAnalyticsCodeDependentMetadata
    {
        [DefaultValue(false)]
        bool IsAnalyticsDependent { get; }
    }
}
