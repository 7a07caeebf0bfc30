/*
 * Drives the last step of publishing an iOS build to the store. A caller passes in the chosen
 * application and credentials through SetApplicationReadyForUpload, which enables UploadCommand.
 * The command then sends the last built iOS package through the remote transporter service. The
 * view model is composed by MEF, with a new instance for each import, and OnImportsSatisfied reads
 * the deployment context to prepare the message about a missing store record. Entering the busy
 * state clears the previous outcome, so each attempt starts with no earlier error or completion
 * shown.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.iOS.Properties;
using Telerik.BlackDragon.Client.Mobile.iOS.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.ITMSTransporterService;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class PublishUploadApplicationViewModel : BusyViewModel, IPartImportsSatisfiedNotification
    {
        [Import]
        public IContextProvider<IDeploymentContext> ContextProvider { get; set; }

        [Import]
        public IRemoteITMSTransporterService RemoteITMSTransporterService { get; set; }

        [Import]
        public IBuildManager BuildManager { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        /// <summary>
        /// Built in the constructor over UploadApplication and CanUploadApplication; the
        /// Application setter and OnIsBusyChanged call RaiseCanExecuteChanged so that bound
        /// controls re-query whether an upload is allowed.
        /// </summary>
        private readonly DelegateCommand uploadCommand;

        public ICommand UploadCommand
        {
            get { return this.uploadCommand; }
        }

        private string username;
        /// <summary>
        /// Kept as a SecureString and converted to plain text only inside each upload call.
        /// </summary>
        private SecureString password;

        private bool hasUploadException;
        public bool HasUploadException
        {
            get
            {
                return this.hasUploadException;
            }
            set
            {
                if (this.hasUploadException != value)
                {
                    this.hasUploadException = value;
                    this.RaisePropertyChanged("HasUploadException");
                }
            }
        }

        private string uploadExceptionMessage;

        public string UploadExceptionMessage
        {
            get
            {
                return this.uploadExceptionMessage;
            }
            set
            {
                if (this.uploadExceptionMessage != value)
                {
                    this.uploadExceptionMessage = value;
                    this.RaisePropertyChanged("UploadExceptionMessage");
                }
            }
        }

        private bool isUploadCompleted;

        public bool IsUploadCompleted
        {
            get
            {
                return this.isUploadCompleted;
            }
            set
            {
                if (this.isUploadCompleted != value)
                {
                    this.isUploadCompleted = value;
                    this.RaisePropertyChanged("IsUploadCompleted");
                }
            }
        }

        /// <summary>
        /// Derived from Application, so it raises no change notice of its own;
        /// SetApplicationReadyForUpload raises one for it explicitly.
        /// </summary>
        public bool HasApplication
        {
            get
            {
                return this.Application != null;
            }
        }

        private Application application;
        public Application Application
        {
            get
            {
                return this.application;
            }
            set
            {
                if (this.application != value)
                {
                    this.application = value;
                    this.RaisePropertyChanged("Application");
                    // Whether an upload is allowed depends on Application, so the command is
                    // re-evaluated on every change.
                    this.uploadCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string missingiTunesConnectRecordMessage;

        public string MissingiTunesConnectRecordMessage
        {
            get
            {
                return this.missingiTunesConnectRecordMessage;
            }
            // Only OnImportsSatisfied sets this.
            private set
            {
                if (this.missingiTunesConnectRecordMessage != value)
                {
                    this.missingiTunesConnectRecordMessage = value;
                    this.RaisePropertyChanged("MissingiTunesConnectRecordMessage");
                }
            }
        }

        /// <summary>
        /// uploadData must not be null. If its Application is null, upload stays disabled because
        /// CanUploadApplication requires one.
        /// </summary>
        public void SetApplicationReadyForUpload(ApplicationUploadData uploadData)
        {
            this.Application = uploadData.Application;
            this.username = uploadData.Username;
            this.password = uploadData.Password;
            this.RaisePropertyChanged<bool>(() => this.HasApplication);
        }

        public PublishUploadApplicationViewModel()
        {
            this.uploadCommand = new DelegateCommand(this.UploadApplication, this.CanUploadApplication);
        }

        protected override void OnIsBusyChanged()
        {
            // Starting a new attempt clears the last outcome. Leaving the busy state keeps the
            // outcome so it can be displayed.
            if (this.IsBusy)
            {
                this.HasUploadException = false;
                this.IsUploadCompleted = false;
                this.UploadExceptionMessage = string.Empty;
            }

            // CanUploadApplication reads IsBusy, so the command is re-evaluated on every busy
            // change, which disables it while an upload runs.
            this.uploadCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        private bool CanUploadApplication()
        {
            return this.Application != null && !this.IsBusy;
        }

        /// <summary>
        /// This is the command's handler, so it is async void. Exceptions raised inside the try
        /// block, including those from the awaited upload, are caught here and shown through
        /// HasUploadException and UploadExceptionMessage.
        /// </summary>
        private async void UploadApplication()
        {
            this.IsBusy = true;
            this.AnalyticsService.TrackFeatureUsageAsync("Publish", "iTunesConnectPublish");

            try
            {
                var context = this.ContextProvider.Context;
                var package = this.BuildManager.LastBuildSummary.GetBuiltPackage(DevicePlatform.iOS);

                await this.UploadApplication(package, context);
            }
            catch (Exception ex)
            {
                this.HasUploadException = true;
                // Messages from the two store-specific exception types are shown as they are; any
                // other exception gets generic text. For example, an ITunesHandlerResultException
                // shows its own message, while an InvalidOperationException shows "Cannot upload
                // application.".
                this.UploadExceptionMessage = ex is ITunesProducerServiceException || ex is ITunesHandlerResultException ? ex.Message : "Cannot upload application.";
            }
            finally
            {
                // Completion is set on both success and failure. Clearing IsBusy last re-enables
                // the command through OnIsBusyChanged.
                this.IsUploadCompleted = true;
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Picks the service overload by the form of the package path: a URL-style path is sent as
        /// a Uri, and any other path as the string.
        /// </summary>
        private Task UploadApplication(PackageBuildResult package, IDeploymentContext context)
        {
            if (package.IsUrlPathFormat())
            {
                return this.RemoteITMSTransporterService.UploadApplication(context.ProjectInfo,
                    package.PackagePathAsUri(),
                    this.username,
                    this.password.ConvertToUnsecureString(),
                    this.Application.Id);
            }

            return this.RemoteITMSTransporterService.UploadApplication(context.ProjectInfo,
                package.PackagePath,
                this.username,
                this.password.ConvertToUnsecureString(),
                this.Application.Id);
        }

        /// <summary>
        /// MEF calls this after setting the imports, so ContextProvider is available here. The
        /// current configuration name is passed only when the project has custom configurations;
        /// otherwise null is passed.
        /// </summary>
        public void OnImportsSatisfied()
        {
            string identifier = null;
            if (ContextProvider.Context.ProjectMetadata.HasCustomConfigurations())
            {
                identifier = ContextProvider.Context.Configuration;
            }

            var applicationIdentifier = ContextProvider.Context.ProjectMetadata.GetApplicationIdentifier(identifier);
            this.MissingiTunesConnectRecordMessage = String.Format(Resources.MissingiTunesConnectRecordMessage,
                applicationIdentifier);
        }
    }
}
