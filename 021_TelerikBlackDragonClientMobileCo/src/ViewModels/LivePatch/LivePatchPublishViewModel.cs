/*
 * Publishes a live patch when the wizard navigates to this page. When imports are satisfied, it
 * builds the patch service address and sets the title to the completed text in advance.
 * OnNavigating takes the PatchData from the previous page and starts PublishLivePatch. That method
 * awaits the PrePublish hook, shows a busy message and uploads the patch through ITamService. Any
 * exception is logged, exposed through HasPublishException and ExceptionMessage, and switches the
 * title to the failed text.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.Services;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.LivePatch
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class LivePatchPublishViewModel : BusyViewModel, INavigationViewModel, IPartImportsSatisfiedNotification
    {
        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider
        {
            get;
            set;
        }

        [Import]
        public IApplicationResourcesProvider ApplicationResourcesProvider
        {
            get;
            set;
        }

        [Import]
        public IConfigurationService ConfigurationService
        {
            get;
            set;
        }

        [Import]
        public ITamService TamService
        {
            get;
            set;
        }

        [Import]
        public ILogger Logger
        {
            get;
            set;
        }

        string tamServiceUri;

        public string TamServiceUri
        {
            get
            {
                return this.tamServiceUri;
            }

            set
            {
                if (this.tamServiceUri != value)
                {
                    this.tamServiceUri = value;
                    this.RaisePropertyChanged(() => this.TamServiceUri);
                }
            }
        }

        /// <summary>
        /// Set to true only in the catch path of PublishLivePatch and never reset in this class.
        /// </summary>
        bool hasPublishException;

        public bool HasPublishException
        {
            get
            {
                return this.hasPublishException;
            }

            private set
            {
                if (this.hasPublishException != value)
                {
                    this.hasPublishException = value;
                    this.RaisePropertyChanged(() => this.HasPublishException);
                }
            }
        }

        string exceptionMessage;

        public string ExceptionMessage
        {
            get
            {
                return this.exceptionMessage;
            }

            private set
            {
                if (this.exceptionMessage != value)
                {
                    this.exceptionMessage = value;
                    this.RaisePropertyChanged(() => this.ExceptionMessage);
                }
            }
        }

        string title;

        public string Title
        {
            get
            {
                return this.title;
            }

            private set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged(() => this.Title);
                }
            }
        }

        public void OnImportsSatisfied()
        {
            // The resource value is appended directly to the configured server address with no
            // separator added, so any separator must already be part of one of the two strings.
            this.TamServiceUri = this.ConfigurationService.GeneralSection.ServerAddress + this.ApplicationResourcesProvider.Resources["TamServiceUri"];
            // Title starts as the success text and is replaced only if publishing throws.
            this.Title = Resources.LivePatchCompleted;
        }

        public virtual void OnNavigating(object data)
        {
            // A non-PatchData argument throws InvalidCastException here; null passes through as a
            // null PatchData.
            var patchData = (PatchData)data;
            // The returned task is not awaited; PublishLivePatch catches its own exceptions and
            // clears the busy state.
            this.PublishLivePatch(patchData);
        }

        /// <summary>
        /// Default hook does no extra work; overrides can return asynchronous work that must finish
        /// before publishing starts.
        /// </summary>
        protected virtual Task PrePublish() => TaskCompletionSource.CompletedTask;

        protected async Task PublishLivePatch(PatchData patchData)
        {
            try
            {
                await this.PrePublish();
                // Shown only after PrePublish completes, so work in an override runs without this
                // busy message.
                this.SetBusyIndication(Resources.LivePatchPublishing);
                await this.TamService.UploadPatch(this.DeploymentContextProvider.Context.ProjectInfo, patchData);
            }
            catch (Exception exception)
            {
                this.Logger.LogException(exception);
                this.HasPublishException = true;
                this.ExceptionMessage = exception.Message;
                this.Title = Resources.LivePatchFailed;
            }
            finally
            {
                // Runs on both success and failure, so the busy indication never outlives the
                // upload attempt.
                this.ClearBusyIndication();
            }
        }
    }
}
