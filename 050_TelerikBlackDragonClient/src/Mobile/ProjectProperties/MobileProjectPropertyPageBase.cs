/*
 * Base class for mobile project property pages that shows a view resolved from the service
 * locator. LoadSettings publishes a properties context for the current project and subscribes to
 * the view model's change event, which marks the page dirty. Apply saves through the view model
 * and clears the dirty flag. OnDeactivate removes the project's context and unsubscribes, so each
 * LoadSettings needs a matching deactivation to avoid duplicate handlers.
 */
using System;
using System.Windows;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties
{
    public abstract class MobileProjectPropertyPageBase<TView> : CommonPropertyPage
        where TView : FrameworkElement, IPropertyPageView
    {
        private readonly Lazy<TView> propertyPage;

        protected MobileProjectPropertyPageBase()
        {
            // The view is an exported part, created on first use.
            this.propertyPage = new Lazy<TView>(() => ServiceLocator.Current.GetInstance<TView>());
        }

        /// <summary>
        /// These two services are resolved again on every access, not cached.
        /// </summary>
        protected ProjectPropertiesContextFactory ProjectPropertiesContextFactory
            => ServiceLocator.Current.GetInstance<ProjectPropertiesContextFactory>();

        protected ProjectPropertiesContextProvider ProjectPropertiesContextProvider
            => ServiceLocator.Current.GetInstance<ProjectPropertiesContextProvider>();
        protected IWelmelinProject ProjectNode => (IWelmelinProject)this.Project;

        public TView PropertyPage => this.propertyPage.Value;

        public override FrameworkElement View => PropertyPage;

        public override void Apply()
        {
            var propertyPage = this.PropertyPage;
            propertyPage.ViewModel.SaveProjectProperties();
            this.IsDirty = false;
        }

        public override void LoadSettings()
        {
            // The context must be set before PropertyPage is first read, because the view created
            // by that read may depend on it.
            this.ProjectPropertiesContextProvider.Context = this.ProjectPropertiesContextFactory.GetContext(this.ProjectNode);

            var propertyPage = this.PropertyPage;
            propertyPage.ViewModel.ProjectPropertyChanged += this.OnProjectPropertyChanged;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The shared context is cleared only while this page's view has not been created yet,
            // so a page that is already showing keeps its context.
            if (!this.propertyPage.IsValueCreated)
            {
                this.ProjectPropertiesContextProvider.Context = null;
            }
        }

        private void OnProjectPropertyChanged(object sender, EventArgs e)
        {
            this.IsDirty = true;
        }

        protected override void OnDeactivate()
        {
            ProjectPropertiesContextFactory.RemoveContext(ProjectNode.Identity);

            var propertyPage = this.PropertyPage;
            propertyPage.ViewModel.ProjectPropertyChanged -= this.OnProjectPropertyChanged;
        }
    }
}
