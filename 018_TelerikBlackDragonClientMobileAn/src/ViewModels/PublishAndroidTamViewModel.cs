/*
 * Reuses the Google Play publish flow for TAM, inheriting the identity list and build request
 * creation. It turns off certificate validation and loosens the certificate filter. After the
 * build, it hands the built package and the publish settings received on navigation to the
 * imported TAM publisher.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
    using Telerik.BlackDragon.Client.Security;
    using Telerik.BlackDragon.Client.UI.Wizard;
    using Telerik.BlackDragon.Common.Data.TamService;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class PublishAndroidTamViewModel : PublishGooglePlayViewModel, INavigationViewModel
    {
        PublishSettings publishSettings;

        [Import]
        public ITamPublisher TamPublisher { get; set; }

        public override bool SupportsCertificateValidation
        {
            get { return false; }
        }

        public override string CertificationAuthority
        {
            get { return Properties.Resources.CertificationAuthority_TAM_Android; }
        }

        protected override string NextPageIdentifier
        {
            get { return "PublishWizardTamDownloadPage"; }
        }

        public void OnNavigating(object data)
        {
            // The settings come from the navigation data; data of any other type leaves the field
            // null, and null is passed to PublishAsync as is.
            this.publishSettings = data as PublishSettings;
        }

        protected override Task<PublishActionSummary> ExecutePostBuildActionAsync(BuildSummary buildSummary)
        {
            var publishRequest = buildSummary.GetBuiltPackage(this.Platform);
            return this.TamPublisher.PublishAsync(publishRequest, this.publishSettings, this.SetBusyIndication);
        }

        /// <summary>
        /// Drops the base class's Google Play expiry check, so any identity from the Android
        /// certification authority qualifies.
        /// </summary>
        protected override bool IsValidGooglePlayCertificate(ICryptographicIdentity identity)
        {
            return identity.IsAndroidCertificationAuthority();
        }
    }
}
