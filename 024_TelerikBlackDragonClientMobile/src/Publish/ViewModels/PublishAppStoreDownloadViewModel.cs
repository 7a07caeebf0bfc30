/*
 * Runs the wizard step where the user enters an Apple ID and password after a build. The command
 * fetches the applications ready for upload from the remote transporter service and picks the one
 * whose bundle identifier equals the project's iOS application identifier. It then raises
 * NavigationRequested toward the upload page, carrying that application and the credentials. Build
 * results arrive through OnNavigating, and any fetch failure becomes a login error flag and
 * message, which are cleared again each time the view model turns busy. The tenant's iTunes
 * Connect permission is read once composition has supplied the imports.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Mobile.iOS.Services;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.ITMSTransporterService;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Publish.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class PublishAppStoreDownloadViewModel : DownloadViewModelBase, INavigationEventSource, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Built once in the constructor with only an execute action, GetApplication.
        /// </summary>
        private readonly DelegateCommand getApplicationCommand;
        /// <summary>
        /// Set together with loginExceptionMessage when fetching fails; both are reset when IsBusy
        /// turns true.
        /// </summary>
        private bool hasLoginException;
        private string loginExceptionMessage;
        /// <summary>
        /// Filled from the tenant in OnImportsSatisfied; stays false until then.
        /// </summary>
        private bool canPublishToiTunesConnect;

        public event EventHandler<NavigationEventArgs> NavigationRequested;

        [Import]
        public IRemoteITMSTransporterService RemoteITMSTransporterService { get; set; }

        [Import]
        public IContextProvider<Deployment.IDeploymentContext> DeploymentContextProvider { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public string AppleId { get; set; }

        /// <summary>
        /// Kept as a SecureString and turned into plain text only for the remote call; the same
        /// instance is handed on in the upload data.
        /// </summary>
        public SecureString Password { get; set; }

        public ICommand GetApplicationCommand
        {
            get { return this.getApplicationCommand; }
        }

        public string LoginExceptionMessage
        {
            get
            {
                return this.loginExceptionMessage;
            }

            set
            {
                // Skipping equal values avoids raising PropertyChanged when nothing changed.
                if (this.loginExceptionMessage != value)
                {
                    this.loginExceptionMessage = value;
                    this.RaisePropertyChanged("LoginExceptionMessage");
                }
            }
        }

        public bool HasLoginException
        {
            get
            {
                return this.hasLoginException;
            }
            set
            {
                if (this.hasLoginException != value)
                {
                    this.hasLoginException = value;
                    this.RaisePropertyChanged("HasLoginException");
                }
            }
        }

        /// <summary>
        /// Enables or disables the publish to iTunes connect.
        /// </summary>
        public bool CanPublishToiTunesConnect
        {
            get
            {
                return this.canPublishToiTunesConnect;
            }

            set
            {
                if (this.canPublishToiTunesConnect != value)
                {
                    this.canPublishToiTunesConnect = value;
                    this.RaisePropertyChanged("CanPublishToiTunesConnect");
                }
            }
        }

        protected override FileTypeFilter PackageFileType
        {
            get { return ipaFileTypeFilter; }
        }

        public PublishAppStoreDownloadViewModel()
        {
            this.getApplicationCommand = new DelegateCommand(this.GetApplication);
        }

        /// <summary>
        /// Composition calls this after the imports are set, so AuthenticationService can be used
        /// here but not in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.CanPublishToiTunesConnect = this.AuthenticationService.GetTenant().CanPublishToiTunesConnect();
        }

        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);
            // Base handling runs first, and the navigation data is then handed to SetBuildResults.
            this.SetBuildResults(data);
        }

        protected override void OnIsBusyChanged()
        {
            // Clearing here gives each busy period a clean start, with no error left over from an
            // earlier attempt.
            if (this.IsBusy)
            {
                this.HasLoginException = false;
                this.LoginExceptionMessage = string.Empty;
            }

            base.OnIsBusyChanged();
        }

        private void GetApplication()
        {
            base.ExecuteBusyActionAsync(async () =>
            {
                try
                {
                    var application = await this.GetApplicationReadyForUploadAsync();
                    // The application is null when nothing matched, and it is passed on as is.
                    this.RaiseNavigationRequested(application);
                }
                catch (ITunesProducerServiceException e)
                {
                    this.HasLoginException = true;
                    this.LoginExceptionMessage = e.Message;
                }
                catch
                {
                    this.HasLoginException = true;
                    this.LoginExceptionMessage = "Cannot get applications ready for upload.";
                }
            });
        }

        private void RaiseNavigationRequested(Common.Data.ITMSTransporterService.Application application)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = this.NavigationRequested;
            if (handler != null)
            {
                var applicationUploadData = new ApplicationUploadData
                {
                    Application = application,
                    Username = this.AppleId,
                    Password = this.Password,
                };

                // The string names the wizard page to open, and the upload data travels as that
                // page's navigation data.
                handler(this, new NavigationEventArgs("PublishWizardUploadApplicationPage", applicationUploadData));
            }
        }

        private async Task<Common.Data.ITMSTransporterService.Application> GetApplicationReadyForUploadAsync()
        {
            var applications =
                await
                    this.RemoteITMSTransporterService.GetApplicationsReadyForUpload(this.AppleId, this.Password.ConvertToUnsecureString());
            var applicationIdentifier = this.DeploymentContextProvider.Context.GetApplicationIdentifier(DevicePlatform.iOS);
            // FirstOrDefault takes the first exact match, or null if none. For example, with
            // bundle identifiers "a.x" and "a.y" returned and the project identifier "a.y", the
            // second entry is chosen.
            var application = applications.FirstOrDefault(a => a.BundleIdentifier == applicationIdentifier);

            return application;
        }
    }
}
