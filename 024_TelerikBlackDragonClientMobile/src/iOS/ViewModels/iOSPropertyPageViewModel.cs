using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    /// <summary>
    /// Page view model that aggregates all iOS property page view models.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSPropertyPageViewModel : ViewModelBase, IMobilePropertyPageViewModel, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Occurs when a project property within this view model has changed.
        /// </summary>
        public event EventHandler ProjectPropertyChanged;

        /// <summary>
        /// Gets or sets the developer profile property page view model.
        /// </summary>
        /// <value>The developer profile view model.</value>
        [Import]
        public iOSDeveloperProfilePropertyPageViewModel DeveloperProfileViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the status bar property page view model.
        /// </summary>
        /// <value>The status bar view model.</value>
        [Import]
        public iOSStatusBarPropertyPageViewModel StatusBarViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the WebView view model.
        /// </summary>
        /// <value>The custom WebView view model.</value>
        [Import(AllowDefault = true)]
        public ICustomiOSWebViewPropertyPageViewModel WebViewViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device families property page view model.
        /// </summary>
        /// <value>The device families view model.</value>
        [Import]
        public iOSDeviceFamiliesPropertyPageViewModel DeviceFamiliesViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the background modes property page view model.
        /// </summary>
        /// <value>The background modes view model.</value>
        [Import]
        public iOSBackgroundModesPropertyPageViewModel BackgroundModesViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the deployment version property page view model.
        /// </summary>
        /// <value>The deployment version view model.</value>
        [Import]
        public iOSDeploymentVersionPropertyPageViewModel DeploymentVersionViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Saves the project properties.
        /// </summary>
        public void SaveProjectProperties()
        {
            // Every required page is saved in turn; a failure in one stops the pages after it from
            // saving.
            this.DeveloperProfileViewModel.SaveProjectProperties();
            this.StatusBarViewModel.SaveProjectProperties();
            this.DeviceFamiliesViewModel.SaveProjectProperties();
            this.BackgroundModesViewModel.SaveProjectProperties();
            this.DeploymentVersionViewModel.SaveProjectProperties();
            // The WebView page is imported with AllowDefault, so it is null when no part exports
            // it and must be checked before use.
            if (this.WebViewViewModel != null)
            {
                this.WebViewViewModel.SaveProjectProperties();
            }
        }

        /// <summary>
        /// Handles the event that occurs when all imported properties have been set.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Composition has set all imports by now, so the pages can be wired here but not in
            // the constructor, where the properties are still null.
            this.DeveloperProfileViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
            this.StatusBarViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
            this.DeviceFamiliesViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
            this.BackgroundModesViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
            this.DeploymentVersionViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
            // The optional WebView page is only subscribed when it was composed.
            if (this.WebViewViewModel != null)
            {
                this.WebViewViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
            }
        }

        /// <summary>
        /// Forwards a change from any child page so listeners only need to subscribe to this
        /// aggregate.
        /// </summary>
        private void OnViewModelProjectPropertyChanged(object sender, EventArgs args)
        {
            this.RaiseProjectPropertyChanged();
        }

        private void RaiseProjectPropertyChanged()
        {
            // Copying the delegate first keeps a handler removed on another thread from leaving a
            // null between the check and the call.
            EventHandler handler = this.ProjectPropertyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
