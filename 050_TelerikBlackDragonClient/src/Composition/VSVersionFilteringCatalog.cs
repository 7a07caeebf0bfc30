/*
 * Exposes only those part definitions of a wrapped MEF catalog whose version metadata includes the
 * running Visual Studio major version. The constructor maps the host version once and builds a
 * deferred LINQ query over the inner catalog's parts. The filter therefore runs each time Parts is
 * enumerated. Change events are forwarded to the inner catalog when it supports them; otherwise
 * subscriptions are dropped without error.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;

using Telerik.BlackDragon.Client.Filtering;
using static Telerik.BlackDragon.Client.VSEnvironment;

namespace Telerik.BlackDragon.Client.Composition
{
    /// <summary>
    /// VSVersionFilteringCatalog is a ComposablePartCatalog that wraps and filters another ComposablePartCatalog.
    /// It uses the metadata "VisualStudioTargetVersion" to filter parts based on the running Visual Studio version.
    /// </summary>
    public class VSVersionFilteringCatalog : ComposablePartCatalog, INotifyComposablePartCatalogChanged
    {
        /// <summary>
        /// Null when the wrapped catalog does not raise change events, in which case the event
        /// accessors below do nothing.
        /// </summary>
        private readonly INotifyComposablePartCatalogChanged innerNotifyChange;
        private readonly IQueryable<ComposablePartDefinition> partsQuery;

        public override IQueryable<ComposablePartDefinition> Parts
        {
            get { return partsQuery; }
        }

        public event EventHandler<ComposablePartCatalogChangeEventArgs> Changed
        {
            add { if (innerNotifyChange != null) innerNotifyChange.Changed += value; }
            remove { if (innerNotifyChange != null) innerNotifyChange.Changed -= value; }
        }

        public event EventHandler<ComposablePartCatalogChangeEventArgs> Changing
        {
            add { if (innerNotifyChange != null) innerNotifyChange.Changing += value; }
            remove { if (innerNotifyChange != null) innerNotifyChange.Changing -= value; }
        }

        /// <summary>
        /// The inner catalog's Parts is read here at once, so inner must not be null.
        /// </summary>
        public VSVersionFilteringCatalog(ComposablePartCatalog inner)
        {
            innerNotifyChange = inner as INotifyComposablePartCatalogChanged;

            var version = GetVersion();

            // Only the version is fixed now; each part is tested when a consumer enumerates Parts,
            // not during construction.
            this.partsQuery = inner.Parts.Where(part => FilterByVersion(part, version));
        }

        /// <summary>
        /// Any major version other than 10 or 11 is treated as VS12; for example, 14 maps to VS12.
        /// </summary>
        private static VisualStudioVersions GetVersion()
        {
            if (VisualStudioVersion.MajorVersion == 10)
            {
                return VisualStudioVersions.VS10;
            }
            else if (VisualStudioVersion.MajorVersion == 11)
            {
                return VisualStudioVersions.VS11;
            }
            else
            {
                return VisualStudioVersions.VS12;
            }
        }

        private static bool FilterByVersion(ComposablePartDefinition partDefinition, VisualStudioVersions version)
        {
            object partPackageVersionIdentifier;
            if (partDefinition.Metadata.TryGetValue("VisualStudioTargetVersion", out partPackageVersionIdentifier))
            {
                var partPackageVersion = (VisualStudioVersions)partPackageVersionIdentifier;
                // The metadata is read as a set of version flags. A part tagged
                // VS10 | VS12 is kept on 10 and 12 but dropped
                // on 11.
                return partPackageVersion.HasFlag(version);
            }
            else
            {
                // Parts without the metadata key are kept on every version.
                return true;
            }
        }
    }
}
