/*
 * The iOS store publish step that hands the built package, the settings received on navigation and
 * a busy-indication callback to TamPublisher. The base class builds and calls
 * ExecutePostBuildActionAsync, after which the wizard moves to the download page. It offers every
 * provision type except Unknown.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Mobile.Publish.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Data.TamService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PublishiOSTamViewModel : PublishAppStoreViewModel, INavigationViewModel
    {
        [Import]
        public ITamPublisher TamPublisher { get; set; }

        public override bool ShowUploadHint { get { return false; } }

        protected override string NextPageIdentifier { get { return "PublishWizardTamDownloadPage"; } }

        private PublishSettings publishSettings;

        /// <summary>
        /// Keeps the PublishSettings passed in by wizard navigation. Data of any other type leaves
        /// the field null, and that null is passed on to the publisher.
        /// </summary>
        public void OnNavigating(object data)
        {
            this.publishSettings = data as PublishSettings;
        }

        /// <summary>
        /// Takes the package for this view model's platform from the build summary. Passing
        /// SetBusyIndication lets the publisher update the busy state while it runs.
        /// </summary>
        protected override Task<PublishActionSummary> ExecutePostBuildActionAsync(BuildSummary buildSummary)
        {
            var buildResult = buildSummary.GetBuiltPackage(this.Platform);
            return TamPublisher.PublishAsync(
                buildResult,
                this.publishSettings,
                this.SetBusyIndication);
        }

        protected override IEnumerable<ProvisionViewModel> GetAllowedProvisions()
        {
            // Numbers provisions in enum order, skipping Unknown: if three values remain, they get
            // 1, 2 and 3. The query is lazy, so numbering happens as it is enumerated.
            int index = 1;
            return EnumHelper.GetValues<ProvisionType>()
                .Where(p => p != ProvisionType.Unknown).Select(p => new ProvisionViewModel(p, index++));
        }
    }
}
