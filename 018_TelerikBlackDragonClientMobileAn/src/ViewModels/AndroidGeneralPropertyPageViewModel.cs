/*
 * Backs the Android general property page, holding the version code and the hardware acceleration
 * flag. Both values are loaded from ProjectMetadata and written back on save. Each setter raises a
 * property change and a project-property change. Project-property changes reported by an optional
 * imported web view page model are forwarded as this page's own, and that model is saved after
 * this page. After project migration, the acceleration flag is re-read.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Reactive.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class AndroidGeneralPropertyPageViewModel : PropertyPageViewModelBase
    {
        private bool isEnabled;
        private int versionCode;

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                // The equality guard means assigning an equal value raises neither notification.
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.RaisePropertyChanged(() => IsEnabled);
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        [Required]
        public int VersionCode
        {
            get { return this.versionCode; }
            set
            {
                if (this.versionCode != value)
                {
                    this.versionCode = value;
                    // Because of Required, this property is validated as well as notified, unlike
                    // IsEnabled.
                    this.ValidateAndRaisePropertyChanged(() => VersionCode, value);
                    this.RaiseProjectPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// AllowDefault lets composition succeed when nothing exports this interface, which leaves
        /// the property null; that is why every use of it is null-checked.
        /// </summary>
        [Import(AllowDefault = true)]
        public ICustomAndroidWebViewPropertyPageViewModel AndroidWebViewViewModel { get; set; }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            if (this.AndroidWebViewViewModel != null)
            {
                this.AndroidWebViewViewModel.ProjectPropertyChanged += (_, __) => this.RaiseProjectPropertyChanged();
            }
        }

        public override void SaveProjectProperties()
        {
            this.ProjectMetadata.SetVersionCode(this.versionCode);
            this.ProjectMetadata.SetHardwareAcceleration(this.IsEnabled);
            if (this.AndroidWebViewViewModel != null)
            {
                this.AndroidWebViewViewModel.SaveProjectProperties();
            }
        }

        protected override void LoadProjectProperties()
        {
            this.VersionCode = this.ProjectMetadata.GetVersionCode();
            this.IsEnabled = this.ProjectMetadata.GetHardwareAcceleration();
            var subscription = Observable.FromEventPattern<EventArgs<MigrationResult>>(
                    handler => this.ProjectContext.Project.Migrated += handler,
                    handler => this.ProjectContext.Project.Migrated -= handler)
                .Subscribe(e =>
                {
                    // This writes the field rather than the property, so a migration raises only
                    // PropertyChanged and not RaiseProjectPropertyChanged.
                    this.isEnabled = this.ProjectMetadata.GetHardwareAcceleration();
                    this.RaisePropertyChanged(() => this.IsEnabled);
                });
            this.AddEventSubscription(subscription);
        }
    }
}
