/*
 * Builds a tabbed configuration dialog from category and page descriptors. Initialize turns
 * categories into tabs ordered by priority, and each tab selection rebuilds a tree of the page
 * descriptors in that tab's category. Setting CurrentPageDescriptor resolves a page through a
 * cache keyed by PageKey, creating it on first use or falling back to a default child page. The
 * Save command asks each cached page to save, awaits the overridable SaveSettings and then raises
 * Closed, while Cancel only raises Closed. Initialize must run before a tab is selected, because
 * the tree is built from PageDescriptors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Modules.Tabs;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.Settings;
using Telerik.BlackDragon.Client.UI.Tabs;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Modules.Dialogs
{
    /// <summary>
    /// Represents base class for configuration dialog view models.
    /// </summary>
    public abstract class ConfigurationDialogViewModelBase : TabViewModelBase
    {
        /// <summary>
        /// One entry per PageKey for the dialog's lifetime; it is never cleared on tab changes, so
        /// visited pages keep their state and can be saved later. An entry may be null when neither
        /// creation nor a default child yields a page.
        /// </summary>
        private readonly Dictionary<string, IConfigurationPage> pageCache = new Dictionary<string, IConfigurationPage>();
        private readonly DelegateCommand saveSettingsCommand;
        private readonly DelegateCommand cancelCommand;
        private ConfigurationTreeNode pageDescriptorTree;
        private IConfigurationPageDescriptor currentPageDescriptor;
        private IConfigurationPage currentPage;

        /// <summary>
        /// This event fires when the dialog is closed.
        /// </summary>
        public event EventHandler Closed = (param0, param1) => { };

        /// <summary>
        /// Gets page descriptors.
        /// </summary>
        public IEnumerable<IConfigurationPageDescriptor> PageDescriptors
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the page descriptors tree.
        /// </summary>
        /// <value>The page descriptor tree.</value>
        public ConfigurationTreeNode PageDescriptorTree
        {
            get
            {
                return this.pageDescriptorTree;
            }
            private set
            {
                this.pageDescriptorTree = value;
                this.RaisePropertyChanged("PageDescriptorTree");
            }
        }

        /// <summary>
        /// Gets or sets the current page descriptor.
        /// </summary>
        public IConfigurationPageDescriptor CurrentPageDescriptor
        {
            get
            {
                return this.currentPageDescriptor;
            }
            set
            {
                // Reassigning the same descriptor instance does not rebuild or re-fetch the page.
                if (!ReferenceEquals(this.currentPageDescriptor, value))
                {
                    this.currentPageDescriptor = value;
                    // A null descriptor leaves CurrentPage unchanged, because UpdateCurrentPage
                    // ignores null.
                    this.UpdateCurrentPage();
                }
            }
        }

        /// <summary>
        /// Gets the selected configuration page.
        /// </summary>
        /// <value>The selected configuration page.</value>
        public IConfigurationPage CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            set
            {
                if (!ReferenceEquals(this.currentPage, value))
                {
                    this.currentPage = value;
                    this.RaisePropertyChanged("CurrentPage");
                }
            }
        }

        /// <summary>
        /// Gets the Save command.
        /// </summary>
        public ICommand SaveSettingsCommand
        {
            get { return this.saveSettingsCommand; }
        }

        /// <summary>
        /// Gets the Cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
        }

        public ConfigurationDialogViewModelBase() : base()
        {
            this.saveSettingsCommand = new DelegateCommand(this.SaveSettingsCore);
            this.cancelCommand = new DelegateCommand(this.Cancel);
        }

        /// <summary>
        /// Selects the specified page path.
        /// </summary>
        /// <param name="pagePath">The page path.</param>
        /// <exception cref="System.ArgumentNullException">pagePath</exception>
        public void NavigateTo(string pagePath)
        {
            Argument.MustNotBeNull(pagePath, "pagePath");

            // For example, "General/Editor/Fonts" gives ["General", "Editor", "Fonts"], and
            // "/General//Editor" gives ["General", "Editor"]. An empty or all-slash path leaves
            // the list empty, so pages[0] throws ArgumentOutOfRangeException.
            List<string> pages = pagePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string tabName = pages[0];

            ITab tab = this.FindTab(tabName);

            if (tab != null)
            {
                // The tab is selected before the walk because SelectPath reads pageDescriptorTree,
                // which FilterPageTree rebuilds when the selected item changes.
                this.SelectTab(tab);
                pages.RemoveAt(0);

                this.SelectPath(pages);
            }
        }

        /// <summary>
        /// Saves the settings of the configuration pages.
        /// </summary>
        public virtual Task SaveSettings()
        {
            // The base implementation completes at once; derived classes override it to persist
            // what the pages wrote.
            return TaskHelpers.Completed();
        }

        /// <summary>
        /// Initializes the specified pages that are used to build the dialog.
        /// </summary>
        /// <param name="categoryDescriptors">The category descriptors.</param>
        /// <param name="pageDescriptors">The page descriptors.</param>
        /// <exception cref="ArgumentNullException">
        /// categoryDescriptors
        /// or
        /// pageDescriptors
        /// </exception>
        protected void Initialize(IEnumerable<IConfigurationCategoryDescriptor> categoryDescriptors, IEnumerable<IConfigurationPageDescriptor> pageDescriptors)
        {
            Argument.MustNotBeNull(categoryDescriptors, "categoryDescriptors");
            Argument.MustNotBeNull(pageDescriptors, "pageDescriptors");

            this.PageDescriptors = pageDescriptors;

            // Categories are sorted ascending by Priority, and each category string is passed as
            // both of the tab's first two arguments.
            IEnumerable<OptionsTab> tabs = categoryDescriptors.OrderBy(categoryDescriptor => categoryDescriptor.Priority).Select(categoryDescriptor =>
                new OptionsTab(categoryDescriptor.Category, categoryDescriptor.Category, categoryDescriptor.Priority));

            this.LoadTabs(tabs);
        }

        /// <summary>
        /// Called when the selected item is changed.
        /// </summary>
        /// <param name="eventArgs">The event data.</param>
        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            if (this.HasSelectedItem)
            {
                // The cast relies on every tab being an OptionsTab, as Initialize loads them.
                OptionsTab tab = (OptionsTab)this.SelectedItem;

                this.FilterPageTree(tab.Category);
            }
        }

        /// <summary>
        /// Returning null makes GetConfigurationPage fall back to the descriptor's default child
        /// page.
        /// </summary>
        protected virtual IConfigurationPage CreateConfigurationPage(IConfigurationPageDescriptor pageDescriptor)
        {
            return pageDescriptor.CreatePage();
        }

        /// <summary>
        /// Raises the <see cref="Closed"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnClosed(EventArgs e)
        {
            this.Closed(this, e);
        }

        private async void SaveSettingsCore()
        {
            // Only pages already opened are in the cache, so pages never visited are not created
            // just to be saved; null entries are skipped.
            IEnumerable<IConfigurationPage> pages = this.pageCache.Values.Where(page => page != null);

            foreach (IConfigurationPage page in pages)
            {
                page.SaveSettings();
            }

            // Pages write into the shared settings first, then the derived class persists them,
            // and only once that succeeds is the dialog closed. A failed save stays open and its
            // error reaches the dispatcher.
            await this.SaveSettings();
            this.OnClosed(EventArgs.Empty);
        }

        private void SelectPath(List<string> pages)
        {
            // The tree exists only after a tab has been selected. The first path segment, the tab
            // name, has already been removed here.
            TreeItemCollection<ConfigurationTreeNode> nodes = this.pageDescriptorTree.Children;

            while (this.CanGoToNextItem(pages, nodes))
            {
                string pageName = pages[0];
                pages.RemoveAt(0);

                // Names are matched only among the current level, and the first match wins. An
                // unknown name stops the walk and keeps any expansions made so far.
                ConfigurationTreeNode node = nodes.FirstOrDefault(p => p.Item.PageName == pageName);

                if (node == null)
                {
                    break;
                }

                // This check sees the current level, which is non-empty here, so in effect it
                // tests whether segments remain. For ["Editor", "Fonts"], Editor is expanded and
                // Fonts is then selected. A node with segments left but no children is expanded,
                // and the loop then ends without selecting anything.
                if (this.CanGoToNextItem(pages, nodes))
                {
                    node.IsExpanded = true;
                }
                else
                {
                    node.IsSelected = true;
                }

                nodes = node.Children;
            }
        }

        private bool CanGoToNextItem(List<string> pages, TreeItemCollection<ConfigurationTreeNode> itemNodes)
        {
            // The walk stops when the path runs out or the current level has no nodes.
            return pages.Count > 0 && itemNodes.Count > 0;
        }

        private void Cancel()
        {
            this.OnClosed(EventArgs.Empty);
        }

        private void FilterPageTree(string category)
        {
            // A fresh root is built on each tab switch, and the setter raises PropertyChanged so
            // bindings pick it up.
            this.PageDescriptorTree = new ConfigurationTreeNode();

            // The root holds the category's top-level pages, whose ParentPageKey is null.
            this.PageDescriptorTree.AddChildren(this.GetPageDescriptorChildrenByCategory(null, category));

            List<ConfigurationTreeNode> nodes = new List<ConfigurationTreeNode>(this.PageDescriptorTree.Children);

            // The tree is built level by level. Each pass attaches to every node the descriptors
            // whose ParentPageKey equals that node's PageKey, then moves down to those children. A
            // descriptor whose parent key matches no descriptor in the category is never placed.
            while (nodes.Count > 0)
            {
                List<ConfigurationTreeNode> newNodes = new List<ConfigurationTreeNode>();

                foreach (ConfigurationTreeNode node in nodes)
                {
                    node.AddChildren(this.GetPageDescriptorChildrenByCategory(node.Item, category));
                    newNodes.AddRange(node.Children);
                }

                nodes = newNodes;
            }

            if (this.PageDescriptorTree.Children.Any())
            {
                // The first top-level page is selected by default, so a newly shown tab is not
                // left without a selection.
                this.PageDescriptorTree.Children[0].IsSelected = true;
            }
        }

        private IEnumerable<IConfigurationPageDescriptor> GetPageDescriptorChildrenByCategory(IConfigurationPageDescriptor parent, string category)
        {
            string parentPageKey = null;

            if (parent != null)
            {
                parentPageKey = parent.PageKey;
            }

            // The query is lazy, so it reads PageDescriptors each time it is enumerated.
            return this.PageDescriptors.Where(descriptor => descriptor.ParentPageKey == parentPageKey && descriptor.Category == category);
        }

        private void UpdateCurrentPage()
        {
            if (this.currentPageDescriptor != null)
            {
                this.CurrentPage = this.GetConfigurationPage(this.currentPageDescriptor);
            }
        }

        private IConfigurationPage GetConfigurationPage(IConfigurationPageDescriptor pageDescriptor)
        {
            IConfigurationPage page;

            // When a page cannot be created, the fallback recursion may cache the default child
            // under its own key first. The same page instance is then stored under both keys.
            if (!this.pageCache.TryGetValue(pageDescriptor.PageKey, out page))
            {
                page = this.CreateConfigurationPage(pageDescriptor);

                if (page == null)
                {
                    page = this.GetDefaultPage(pageDescriptor);
                }

                this.pageCache.Add(pageDescriptor.PageKey, page);
            }

            return page;
        }

        private IConfigurationPage GetDefaultPage(IConfigurationPageDescriptor pageDescriptor)
        {
            // The lookup searches only the tree of the currently selected tab. It looks one level
            // down, but the recursive GetConfigurationPage call means a default child that also
            // yields null tries its own default child.
            ConfigurationTreeNode currentNode = this.PageDescriptorTree.FindNode(pageDescriptor);

            if (currentNode != null)
            {
                ConfigurationTreeNode defaultNode = currentNode.Children.FirstOrDefault(childNode => childNode.Item.IsDefault);

                if (defaultNode != null)
                {
                    return this.GetConfigurationPage(defaultNode.Item);
                }
            }

            // With no matching node and no default child, null is cached for this key.
            return null;
        }
    }
}
