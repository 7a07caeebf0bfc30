/*
 * View model for one marketplace plugin version. It exposes the record through the base class,
 * takes the first listed author and tags the plugin as Telerik, Telerik partner or neither from
 * its publisher name. The keyword set is built once in the constructor. DownloadsCount starts from
 * the record and can be changed later with a change notification.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public sealed class MarketplacePluginViewModel : PluginViewModelBase<IMarketplacePluginData>
    {
        /// <summary>
        /// Both publisher names are compared ordinally, ignoring case, in GetPluginTag.
        /// </summary>
        private const string TelerikPublisherName = "Telerik plugins";
        private const string TelerikPartnerPublisherName = "Telerik partner plugins";
        private readonly ISet<string> keywords;
        private int downloadsCount;
        public string Author
        {
            get
            {
                // Null when Authors is empty, in which case the constructor adds no author
                // keywords.
                return this.Data.Authors.FirstOrDefault();
            }
        }
        public MarketplacePluginTag PluginTag { get; private set; }
        public int DownloadsCount
        {
            get
            {
                return this.downloadsCount;
            }

            set
            {
                if (this.downloadsCount != value)
                {
                    this.downloadsCount = value;
                    this.RaisePropertyChanged("DownloadsCount");
                }
            }
        }
        public string SupportedVersion
        {
            get
            {
                return this.Data.SupportedVersion;
            }
        }
        public ISet<string> Keywords
        {
            get
            {
                return this.keywords;
            }
        }
        /// <summary>
        /// Example: author "Plugin Team" and name "Barcode Scanner" give "Plugin Team", "Plugin",
        /// "Team", "Barcode", "Scanner" and "Barcode Scanner". A null author or name contributes
        /// nothing.
        /// </summary>
        public MarketplacePluginViewModel(IMarketplacePluginData pluginData) : base(pluginData)
        {
            this.keywords = new HashSet<string>();
            this.PluginTag = this.GetPluginTag(pluginData.Publisher);
            if (this.Author != null)
            {
                this.keywords.Add(this.Author);
                this.keywords.AddRange(this.Author.Split(' '));
            }

            if (this.Name != null)
            {
                this.keywords.AddRange(this.Name.Split(' '));
                this.keywords.Add(this.Name);
            }

            // Assigned through the property, so a count of zero equals the field's default and
            // raises no notification.
            this.DownloadsCount = pluginData.DownloadsCount;
        }
        private MarketplacePluginTag GetPluginTag(MarketplacePluginPublisher publisher)
        {
            // A null publisher or an unmatched name falls through to None.
            if (publisher != null)
            {
                if (TelerikPublisherName.EqualsOrdinalIgnoreCase(publisher.Name))
                {
                    return MarketplacePluginTag.Telerik;
                }
                else if (TelerikPartnerPublisherName.EqualsOrdinalIgnoreCase(publisher.Name))
                {
                    return MarketplacePluginTag.TelerikPartner;
                }
            }

            return MarketplacePluginTag.None;
        }
    }
}
