/*
 * Wraps one downloadable Kendo UI package record for display, forwarding most properties straight
 * to the record and adding derived values. The Core or Professional type and the upper-cased
 * version tags are fixed at construction, the keyword set used by the tab's search filter is built
 * lazily, and IsInstalled raises a change notification only when its value actually changes.
 * Instances are made only through Create, which passes the record to the private constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.KendoService;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public class KendoPackageViewModel : ViewModelBase, IIdentifiable
    {
        private readonly KendoDownloadablePackageData package;
        private ISet<string> keywords;
        private bool isInstalled;
        public KendoDownloadablePackageData PackageData { get { return this.package; } }
        public KendoPackageType PackageType { get; private set; }
        public bool NeedPurchase { get { return this.package.NeedPurchase; } }
        public string DownloadUrl { get { return this.package.DownloadUrl; } }
        public string Name { get { return this.package.Name; } }
        /// <summary>
        /// Identifier is the bare name, so two versions of the same package share one identifier.
        /// </summary>
        public string Identifier { get { return this.Name; } }
        public string Version { get { return this.package.Version; } }
        public string ReleaseNotesUrl { get { return this.package.ReleaseNotesUrl; } }
        public bool HasReleaseNotes { get { return this.package.HasReleaseNotes; } }
        public IEnumerable<string> VersionTags { get; private set; }
        public ISet<string> Keywords
        {
            get
            {
                // Built on first read and then reused, so later reads return the same set.
                if (this.keywords == null)
                {
                    this.keywords = this.CreateKeywords();
                }

                return this.keywords;
            }
        }
        public bool IsInstalled
        {
            get
            {
                return this.isInstalled;
            }

            set
            {
                // Setting the current value again raises no PropertyChanged.
                if (this.isInstalled != value)
                {
                    this.isInstalled = value;
                    this.RaisePropertyChanged("IsInstalled");
                }
            }
        }
        private KendoPackageViewModel(KendoDownloadablePackageData package)
        {
            this.package = package;
            // Any name containing "Professional" in any casing counts as Professional; all others
            // are Core.
            this.PackageType = this.package.Name.Contains("Professional", System.StringComparison.OrdinalIgnoreCase) ? KendoPackageType.Professional : KendoPackageType.Core;
            // Select is deferred, so ToUpper runs each time VersionTags is enumerated. A null tag
            // list becomes an empty sequence.
            this.VersionTags = (package.VersionTags != null) ? package.VersionTags.Select(t => t.ToUpper()) : Enumerable.Empty<string>();
        }
        public static KendoPackageViewModel Create(KendoDownloadablePackageData package)
        {
            return new KendoPackageViewModel(package);
        }
        /// <summary>
        /// Example: Version "2014.1.318" and Name "Kendo UI Core" give "2014.1.318", "2014", "1",
        /// "318", "Kendo", "UI", "Core" and "Kendo UI Core". The default comparer is case-sensitive
        /// and drops exact duplicates.
        /// </summary>
        private ISet<string> CreateKeywords()
        {
            var collection = new HashSet<string>();
            collection.Add(this.Version);
            collection.AddRange(this.Version.Split('.'));
            collection.AddRange(this.Name.Split(' '));
            collection.Add(this.Name);
            return collection;
        }
    }
}
