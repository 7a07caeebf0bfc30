/*
 * Hosts tabs in the item-selection base class and feeds them from MEF imports. The non-generic
 * class looks tabs up by identifier and opens, closes and selects them in the protected item list.
 * The generic class adds an adapter, created lazily through the virtual CreateItemsAdapter. The
 * adapter turns each imported TTab into an ITab via CreateTab and writes it into that same ordered
 * list, and each import or condition update then resets the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.UI.Tabs
{
    public abstract class TabViewModelBase : ItemSelectionViewModelBase<ITab>
    {
        #region States

        public bool IsEmpty
        {
            get { return this.ProtectedItems.Count == 0; }
        }

        #endregion

        #region Query membership

        /// <summary>
        /// SingleOrDefault returns default when no tab of type TTab has the identifier and throws
        /// InvalidOperationException when two or more do; the match is ordinal and case-sensitive.
        /// </summary>
        public TTab FindTab<TTab>(string identifier)
            where TTab : IIdentifiable
        {
            return this.ProtectedItems.OfType<TTab>()
                                      .SingleOrDefault(tab => tab.Identifier == identifier);
        }

        public ITab FindTab(string identifier)
        {
            return this.FindTab<ITab>(identifier);
        }

        public IEnumerable<TContent> GetContents<TContent>()
        {
            // OfType drops tabs whose Content is null or not a TContent, so the result can be
            // shorter than the tab list.
            var contents = ProtectedItems.Select(tab => tab.Content);
            return contents.OfType<TContent>();
        }

        #endregion

        #region Membership manipulation

        public void SelectTab(ITab tab)
        {
            this.SelectedItem = tab;
        }

        public void OpenTab(ITab tab)
        {
            this.ProtectedItems.Add(tab);
        }

        public void CloseTab(ITab tab)
        {
            this.ProtectedItems.Remove(tab);
        }

        /// <summary>
        /// Returns null and leaves the selection untouched when no tab matches.
        /// </summary>
        public ITab SelectTab(string identifier)
        {
            var tab = this.FindTab(identifier);
            if (tab != null)
            {
                this.SelectTab(tab);
            }
            return tab;
        }

        public ITab CloseTab(string identifier)
        {
            var tab = this.FindTab(identifier);
            if (tab != null)
            {
                this.CloseTab(tab);
            }
            return tab;
        }

        protected void ClearTabs()
        {
            this.ProtectedItems.Clear();
        }

        protected void LoadTabs(IEnumerable<ITab> tabs)
        {
            // LoadItems only appends and then calls UpdateSelection, so clearing first makes the
            // new tabs replace the old set and puts the selection on the first of them.
            this.ClearTabs();
            this.LoadItems(tabs);
        }

        #endregion
    }

    public abstract class TabViewModelBase<TTab> : TabViewModelBase, IPartImportsSatisfiedNotification
    {
        private readonly Lazy<ImportCollectionAdapter<TTab, IInteractable, ITab>> adapter;

        protected TabViewModelBase()
        {
            // Lazy defers CreateItemsAdapter until Adapter is first read, so an override runs on a
            // fully constructed instance rather than from inside this constructor.
            this.adapter = new Lazy<ImportCollectionAdapter<TTab, IInteractable, ITab>>(this.CreateItemsAdapter);
        }

        [ImportMany(AllowRecomposition = true)]
        public ImportCollection<TTab> Imports
        {
            get { return this.Adapter.Imports; }
        }

        protected ImportCollectionAdapter<TTab, IInteractable, ITab> Adapter
        {
            get { return this.adapter.Value; }
        }

        protected virtual ImportCollectionAdapter<TTab, IInteractable, ITab> CreateItemsAdapter()
        {
            return new ImportCollectionAdapter<TTab, IInteractable, ITab>(this.ProtectedItems, this.CreateTab);
        }

        protected override ObservableCollection<ITab> CreateItemsCollection()
        {
            var orderer = new DefaultOrderer<ITab>();
            return new OrderedObservableCollection<ITab>(orderer);
        }

        protected virtual ITab CreateTab(Lazy<TTab, IInteractable> import)
        {
            return new TabDefinition<TTab>(import);
        }

        public virtual void OnImportsSatisfied()
        {
            // The adapter is updated before UpdateSelection so the tabs it adds are already in the
            // list when the first one is picked.
            this.Adapter.OnImportsSatisfied();
            this.UpdateSelection();
        }
    
        /// <summary>
        /// Like OnImportsSatisfied, this selects the first tab again rather than keeping the
        /// current one.
        /// </summary>
        protected virtual void OnConditionChanged()
        {
            this.Adapter.OnConditionChanged();
            this.UpdateSelection();
        }
    }
}
