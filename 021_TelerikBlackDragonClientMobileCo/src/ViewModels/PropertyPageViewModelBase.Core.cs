/*
 * Base for MEF-composed property pages that load and save project settings. After imports are
 * satisfied it subscribes to the injected provider. When a project context is registered, it
 * stores the context and calls LoadProjectProperties, so ProjectMetadata can only be used from
 * then on.
 */
using System;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public abstract class PropertyPageViewModelBase : BusyViewModel, IPartImportsSatisfiedNotification
    {
        public event EventHandler ProjectPropertyChanged;

        [Import]
        public ProjectPropertiesContextProvider ProjectPropertiesContextProvider
        {
            get;
            set;
        }

        protected IProjectContext ProjectContext
        {
            get;
            private set;
        }

        protected IProjectMetadata ProjectMetadata
        {
            get
            {
                // Reading this before a context has been registered throws NullReferenceException.
                return this.ProjectContext.Project.Metadata;
            }
        }

        public virtual void OnImportsSatisfied()
        {
            this.ProjectPropertiesContextProvider.SubscribeForContextRegistered(this.OnContextRegistered);
        }

        public virtual void SaveProjectProperties()
        {
        }

        protected virtual void LoadProjectProperties()
        {
        }

        protected void AddEventSubscription(IDisposable eventSubscription)
        {
            this.ProjectPropertiesContextProvider.AddEventSubscription(eventSubscription);
        }

        protected void RaiseProjectPropertyChanged()
        {
            // No event is raised while IsBusy is set, so changes made during busy work go
            // unreported.
            if (!this.IsBusy)
            {
                EventHelper.RaiseEvent(this, this.ProjectPropertyChanged);
            }
        }

        private void OnContextRegistered(IProjectContext projectContext)
        {
            // The context must be stored before loading, because LoadProjectProperties overrides
            // read ProjectMetadata through it.
            this.ProjectContext = projectContext;
            this.LoadProjectProperties();
        }
    }
}
