/*
 * Base for project property pages that are composed through MEF. Once imports are satisfied, it
 * subscribes to the context provider, and each registered project context is stored and then
 * followed by LoadProjectProperties. Subclasses override the load and save hooks, pass event
 * subscriptions to the provider, and raise ProjectPropertyChanged, which is suppressed while the
 * page is busy.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using Project;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    public abstract class PropertyPageViewModelBase<TItem> : ItemSelectionViewModel<TItem>, IPartImportsSatisfiedNotification
    {
        [Import]
        public ProjectPropertiesContextProvider ProjectPropertiesContextProvider { get; set;}
        
        public event EventHandler ProjectPropertyChanged;

        protected IProjectContext ProjectContext { get; private set; }
        protected IProjectMetadata ProjectMetadata 
        {
            get
            {
                // Valid only after a context has been registered; before that ProjectContext is
                // null and this getter throws a NullReferenceException.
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
            // The subscription is passed on to the provider rather than kept by the page.
            this.ProjectPropertiesContextProvider.AddEventSubscription(eventSubscription);
        }

        protected void RaiseProjectPropertyChanged()
        {
            if (this.IsBusy) // we are loading we don't want setting the viewmodels properties to save them
            {
                return;
            }

            Common.Helpers.EventHelper.RaiseEvent(this, this.ProjectPropertyChanged);
        }

        private void OnContextRegistered(IProjectContext projectContext)
        {
            // The context is stored before loading, so LoadProjectProperties overrides can read
            // ProjectContext and ProjectMetadata.
            this.ProjectContext = projectContext;
            this.LoadProjectProperties();
        }
    }
}
