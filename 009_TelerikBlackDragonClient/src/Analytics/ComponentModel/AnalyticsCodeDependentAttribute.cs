using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Analytics.ComponentModel
{
    /// <summary>
    /// Marks an export that only makes sense while analytics code is present; its importers read
    /// the mark through IAnalyticsCodeDependentMetadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AnalyticsCodeDependentAttribute : Attribute, IAnalyticsCodeDependentMetadata
    {
        public bool IsAnalyticsDependent { get; set; }
    }
}
