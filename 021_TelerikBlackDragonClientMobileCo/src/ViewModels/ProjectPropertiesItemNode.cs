/*
 * Tree node for the project properties tree that wraps a lazily created property page export with
 * hierarchical metadata. The display name, image, tooltip, identifier, parent identifier and
 * before/after ordering all come from the metadata, so the tree can be built and arranged without
 * creating any page. Only PropertyPage and ViewModel force the page to be created.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public class ProjectPropertiesItemNode<TPropertyPage> : TreeItem<ProjectPropertiesItemNode<TPropertyPage>>, IHierarchical
         where TPropertyPage : IPropertyPageView
    {
        private readonly Lazy<TPropertyPage, IHierarchical> propertyPage;

        public override string DisplayName
        {
            get { return this.propertyPage.Metadata.Text; }
        }

        public override string ImageUri
        {
            get { return this.propertyPage.Metadata.ImageUri; }
        }

        public override string ToolTip
        {
            get { return this.propertyPage.Metadata.ToolTip; }
        }

        public TPropertyPage PropertyPage
        {
            // Reading Value creates the page on first access; later reads return the same
            // instance.
            get { return this.propertyPage.Value; }
        }

        public IMobilePropertyPageViewModel ViewModel
        {
            // Also creates the page if it does not exist yet, since the view model is reached
            // through the page.
            get { return this.PropertyPage.ViewModel; }
        }

        public IEnumerable<string> ItemsAfter
        {
            get { return this.propertyPage.Metadata.ItemsAfter; }
        }

        public IEnumerable<string> ItemsBefore
        {
            get { return this.propertyPage.Metadata.ItemsBefore; }
        }

        public string Identifier
        {
            get { return this.propertyPage.Metadata.Identifier; }
        }

        public string Text
        {
            get { return this.propertyPage.Metadata.Text; }
        }

        public string ParentIdentifier
        {
            get { return this.propertyPage.Metadata.ParentIdentifier; }
        }

        public ProjectPropertiesItemNode(Lazy<TPropertyPage, IHierarchical> propertyPage)
        {
            this.propertyPage = propertyPage;
        }
    }
}
