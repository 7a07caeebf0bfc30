/*
 * Creates a new cloud application for the project currently selected in Solution Explorer and
 * links the project to it. Once the base class has loaded the existing applications, the project's
 * file name is offered as AppName, which must be non-empty and pass the project-name validator.
 * Linking calls the cloud projects service and records success or failure in DialogResultOnClose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.UI.Validators;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CloudAppCreationViewModel : CloudAppCreationViewModelBase, IValidationSupportViewModel
    {
        private string appName;
        private string description;

        /// <summary>
        /// Hints is created by the base constructor, which runs first, so it already exists here.
        /// </summary>
        public CloudAppCreationViewModel()
        {
            this.HintsTitle = Resources.CreateCloudAppHintsTitle;
            this.Hints.Add(Resources.CreateCloudAppDescriptionHint);
            this.Hints.Add(Resources.CreateCloudAppSeatsHint);
        }

        [Required]
        [CustomValidation(typeof(ProjectNameValidator), "ValidateProjectName")]
        public string AppName
        {
            get
            {
                return this.appName;
            }
            set
            {
                if (this.appName != value)
                {
                    this.appName = value;
                    ValidateAndRaisePropertyChanged(this.AppName);
                }
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Names of the protected items held by the base class, projected again on each read.
        /// </summary>
        public IEnumerable<string> UsedItemNames
        {
            get { return this.ProtectedItems.Select(app => app.Name); }
        }

        protected override void OnApplicationsLoaded()
        {
            base.OnApplicationsLoaded();

            this.SuggestAppName();
        }

        /// <summary>
        /// Does nothing when no project is selected. Otherwise the assignment goes through the
        /// AppName setter, so the suggested name is validated the same way as typed input.
        /// </summary>
        private void SuggestAppName()
        {
            var project = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            if (project != null)
            {
                var projectName = project.GetProjectFileName();
                this.AppName = projectName;
            }
        }

        protected async override Task LinkWithCloudAppCore(WelmelinProjectNode project)
        {
            // The name is read once before the await, so the same value is sent to the service and
            // stored in the link even if AppName changes meanwhile.
            var appName = this.AppName;
            var linkedCloudAppId = await this.CloudProjectsService.CreateCloudApp(appName, this.Description, project);
            // A null or empty id counts as failure and leaves the project unlinked.
            if (!string.IsNullOrEmpty(linkedCloudAppId))
            {
                project.LinkWithCloudApp(linkedCloudAppId, appName);
                this.DialogResultOnClose = true;
            }
            else
            {
                this.DialogResultOnClose = false;
            }
        }
    }
}
