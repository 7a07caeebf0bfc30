/*
 * Chooses and checks the iOS code signing selection held by the imported options view model.
 * Initialize must run first: it stores the deployment context that supplies the application
 * identifier, applies the provision filter, preselects the best match and forwards selection
 * changes as CanDeployChanged. Device validation runs the general checks before the device check.
 * ConfigureBuild copies the selected provision and the signing identity derived from it into the
 * build request.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Mobile.iOS.Services;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Deployment;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Deployment
{
    /// <summary>
    /// Chooses the provision and signing identity for an iOS build or deployment: the options view
    /// lists the provisions, the best matched developer profile is preselected, and validation
    /// checks the application identifier, the signing identity and the device.
    /// </summary>
    [Export]
    [DeploymentHelperExport(DevicePlatform.iOS)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSDeploymentHelper : IDeploymentHelper
    {
        /// <summary>
        /// Set by Initialize; GetApplicationIdentifier reads it, so validation before Initialize
        /// has no context to use.
        /// </summary>
        private IDeploymentContext deploymentContext;

        public event EventHandler CanDeployChanged;

        [Import]
        public ICodesigningOptionsView<iOSCodesigningOptionsViewModel> OptionsView { get; set; }

        [Import]
        internal IDeveloperProfileMatcher DeveloperProfileMatcher { get; set; }

        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

        public object CodesigningOptionsView
        {
            get { return this.OptionsView; }
        }

        public object CodesigningOptionsViewModel
        {
            get { return this.iOSCodesigningOptionsViewModel; }
        }

        /// <summary>
        /// All selection state lives in the imported view's model, which both object-typed
        /// accessors above expose.
        /// </summary>
        public iOSCodesigningOptionsViewModel iOSCodesigningOptionsViewModel
        {
            get { return this.OptionsView.ViewModel; }
        }

        public void Initialize(IDeploymentContext deploymentContext)
        {
            // The predicate accepts every provision.
            this.Initialize(deploymentContext, p => true);
        }

        /// <summary>
        /// Only provisions that pass the predicate are offered; the best matched one is selected.
        /// </summary>
        public void Initialize(IDeploymentContext deploymentContext, Func<Provision, bool> provisionPredicate)
        {
            this.deploymentContext = deploymentContext;
            var viewModel = this.iOSCodesigningOptionsViewModel;
            // The same predicate goes to the list filter and to the best-match search below.
            viewModel.SetItemsFilter(p => provisionPredicate(p));

            // An empty device list means matching uses only the application identifier and the
            // predicate. When nothing matches, the current selection is left as it is.
            var profile = this.DeveloperProfileMatcher.GetBestMatchedDeveloperProfile(this.GetApplicationIdentifier(), Enumerable.Empty<IMobileDevice>(), provisionPredicate);
            if (profile != null)
            {
                viewModel.SelectedProvision = profile.Provision;
            }

            // A change of provision or of certificate can change the validation outcome, so both
            // raise CanDeployChanged.
            viewModel.SelectedItemChanged += (s, e) => this.RaiseCanDeployChanged();
            viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "SelectedCertificate")
                {
                    this.RaiseCanDeployChanged();
                }
            };
        }

        public async Task<DeviceDeploymentValidationResult> ValidateDeployment(IMobileDevice mobileDevice)
        {
            // A failed general result is returned unchanged; after success, SelectedProvision is
            // non-null.
            var result = await this.ValidateDeployment();
            if (!result.IsSuccessful)
            {
                return result;
            }

            // A provision that lists devices signs only for them; an App Store or wildcard
            // enterprise provision lists none.
            var provision = this.iOSCodesigningOptionsViewModel.SelectedProvision;
            // An empty device list lets any device pass; a list of two other UDIDs rejects this
            // device.
            if (provision.ProvisionedDevices.Any() && !provision.ProvisionedDevices.Contains(mobileDevice.Identifier))
            {
                return new DeviceDeploymentValidationResult(string.Format("The device {0} is not included in the provisioning profile {1}.", mobileDevice.Identifier, provision.Name));
            }

            return result;
        }

        public Task<DeviceDeploymentValidationResult> ValidateDeployment()
        {
            var provision = this.iOSCodesigningOptionsViewModel.SelectedProvision;
            if (provision == null)
            {
                return Task.FromResult(new DeviceDeploymentValidationResult("Select a provisioning profile."));
            }

            var applicationIdentifier = this.GetApplicationIdentifier();
            // A trailing star means a prefix match, so "com.example.*" becomes "com.example.",
            // which accepts "com.example.app" but not "com.examples". Any other identifier must
            // match exactly.
            if (provision.ApplicationIdentifier.EndsWith("*") ? !applicationIdentifier.StartsWith(provision.ApplicationIdentifier.TrimEnd('*')) : applicationIdentifier != provision.ApplicationIdentifier)
            {
                return Task.FromResult<DeviceDeploymentValidationResult>(new AppIdentifierMismatchResult());
            }

            // This is the same lookup ConfigureBuild uses, so a passing validation means the build
            // gets an identity.
            if (this.GetSigningIdentity(provision) == null)
            {
                return Task.FromResult(new DeviceDeploymentValidationResult(string.Format("No certificate of the provisioning profile {0} has a cryptographic identity.", provision.Name)));
            }

            return Task.FromResult(DeviceDeploymentValidationResult.Successful);
        }

        public Task ConfigureBuild(BuildRequestData buildRequestData)
        {
            // This reads the selection that ValidateDeployment checks; it does not check it again.
            var provision = this.iOSCodesigningOptionsViewModel.SelectedProvision;
            buildRequestData.SetProvision(provision);
            buildRequestData.SetiOSCodesigningIdentity(this.GetSigningIdentity(provision));
            return Task.FromResult(0);
        }

        /// <summary>
        /// The certificate chosen in the options view wins; otherwise the first identity that holds
        /// one of the provision's certificates.
        /// </summary>
        private ICryptographicIdentity GetSigningIdentity(Provision provision)
        {
            var selectedCertificate = this.iOSCodesigningOptionsViewModel.SelectedCertificate;
            // Certificates form the outer loop, so their order decides the winner. With
            // certificates A then B, and identities holding B then A, the identity for A is
            // returned.
            var certificates = selectedCertificate != null ? new[] { selectedCertificate.Certificate } : provision.Certificates;
            return (from certificate in certificates
                    from identity in this.CryptographicIdentityStoreService.Identities
                    where certificate.Equals(identity.Certificate)
                    select identity).FirstOrDefault();
        }

        private string GetApplicationIdentifier()
        {
            return this.deploymentContext.GetApplicationIdentifier(DevicePlatform.iOS);
        }

        private void RaiseCanDeployChanged()
        {
            // Copying to a local keeps a handler removed between the null check and the call from
            // causing a null dereference.
            var handler = this.CanDeployChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
