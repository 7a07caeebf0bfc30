/*
 * Non-shared MEF view model that combines the WP8 general and supported-resolutions child pages
 * into a single page. After imports are satisfied, it subscribes to both children's
 * ProjectPropertyChanged events and raises its own event with itself as sender. It saves the
 * children in order, general first, and reports validation errors from its base class and the
 * general child. It also creates a WP8 platform state view model through the imported factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Extensions;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class WP8PropertyPageViewModel : ViewModelBase, IMobilePropertyPageViewModel
    {
        private IPlatformStateViewModel platformStateViewModel;

        [Import]
        public WP8GeneralPropertyPageViewModel GeneralViewModel
        {
            get;
            set;
        }

        [Import]
        public WP8SupportedResolutionsPropertyPageViewModel SupportedResolutionsViewModel
        {
            get;
            set;
        }

        [Import]
        public IPlatformStateViewModelFactory PlatformStateViewModelFactory
        {
            get;
            set;
        }

        public IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
            set
            {
                // The interface comparison is by reference, so a notification is raised only when
                // a different instance is assigned.
                if (this.platformStateViewModel != value)
                {
                    this.platformStateViewModel = value;
                    this.RaisePropertyChanged("PlatformStateViewModel");
                }
            }
        }

        public string WarningMessage { get; private set; }

        public override bool HasErrors
        {
            get
            {
                // Only the general child is consulted, so errors held by
                // SupportedResolutionsViewModel do not show up here.
                return base.HasErrors || this.GeneralViewModel.HasErrors;
            }
        }

        /// <summary>
        /// Lazy iterator that yields the base errors first, then the general child's errors for the
        /// same property name.
        /// </summary>
        public override IEnumerable GetErrors(string propertyName)
        {
            foreach (var error in base.GetErrors(propertyName))
            {
                yield return error;
            }

            foreach (var error in this.GeneralViewModel.GetErrors(propertyName))
            {
                yield return error;
            }
        }

        public event EventHandler ProjectPropertyChanged;

        public WP8PropertyPageViewModel()
        {
            this.WarningMessage = string.Format(WarningMessages.UnsupportedPlatform, DevicePlatform.WP8.GetDisplayName());
        }

        public virtual void OnImportsSatisfied()
        {
            // The children are only available once imports are satisfied, so wiring happens here;
            // each call adds the handler again, so a second call would forward every child change
            // twice.
            this.GeneralViewModel.ProjectPropertyChanged += OnViewModelProjectPropertyChanged;
            this.SupportedResolutionsViewModel.ProjectPropertyChanged += OnViewModelProjectPropertyChanged;

            this.PlatformStateViewModel = this.PlatformStateViewModelFactory.Create(DevicePlatform.WP8);
        }

        public virtual void SaveProjectProperties()
        {
            this.GeneralViewModel.SaveProjectProperties();
            this.SupportedResolutionsViewModel.SaveProjectProperties();
        }

        /// <summary>
        /// Sender and arguments are dropped; listeners see this page as the sender, not the child
        /// that changed.
        /// </summary>
        private void OnViewModelProjectPropertyChanged(object sender, EventArgs args)
        {
            this.OnProjectPropertyChanged();
        }

        protected virtual void OnProjectPropertyChanged()
        {
            // Copying to a local first means an unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            var projectPropertyChangedEventHandler = this.ProjectPropertyChanged;
            if (projectPropertyChangedEventHandler != null)
            {
                projectPropertyChangedEventHandler(this, EventArgs.Empty);
            }
        }
    }
}
