/*
 * Serves as the Android project property page by wrapping the imported general-properties view
 * model. Once MEF has set that import, its change event is passed on as this page's
 * ProjectPropertyChanged, and saving is handed to it.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class AndroidPropertyPageViewModel : ViewModelBase, IMobilePropertyPageViewModel, IPartImportsSatisfiedNotification
    {
        public event EventHandler ProjectPropertyChanged;

        [Import]
        public AndroidGeneralPropertyPageViewModel AndroidGeneralPropertiesViewModel
        {
            get;
            set;
        }

        public virtual void OnImportsSatisfied()
        {
            // MEF calls this only after it has assigned the import, so the property is set here;
            // in the constructor it would still be null.
            this.AndroidGeneralPropertiesViewModel.ProjectPropertyChanged += OnViewModelProjectPropertyChanged;
        }

        public virtual void SaveProjectProperties()
        {
            this.AndroidGeneralPropertiesViewModel.SaveProjectProperties();
        }

        void OnViewModelProjectPropertyChanged(object sender, EventArgs args)
        {
            this.OnProjectPropertyChanged();
        }

        protected virtual void OnProjectPropertyChanged()
        {
            // Copying the delegate to a local means the null check and the call use the same
            // subscriber list, even if a handler unsubscribes in between.
            EventHandler handler = this.ProjectPropertyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
