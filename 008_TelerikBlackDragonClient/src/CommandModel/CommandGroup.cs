/*
 * Base for named groups of interaction items: a group carries its own metadata, with virtual
 * defaults of null, empty or visible, and owns an ordered list of child items. Children change
 * only through AddItem, RemoveItem and ClearItems. Every change to that list is re-raised as the
 * group's own CollectionChanged with the group as sender, so a listener on the group sees edits
 * without subscribing to the inner collection. Enumerating the group walks the children in
 * insertion order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public abstract class CommandGroup : ICommandGroupMetadata, IObservableEnumerable<IInteractionItem>
    {
        /// <summary>
        /// Group identifiers also appear as anchors in Command.OrdererParameters, for example
        /// HeaderMenuSave; VersionControlContextMenuCommandGroup holds a value without that suffix.
        /// </summary>
        public static class Identifiers
        {
            public const string RunInMobileSimulator = "RunInMobileSimulator";

            public const string AppDashboardToolBar = "AppDashboardToolBar";
            public const string AppDashboardToolBarRight = "AppDashboardToolBarRight";

            public const string HeaderMenu = "HeaderMenu";

            public const string HeaderMenuAdd = "HeaderMenuAdd";
            public const string HeaderMenuRun = "HeaderMenuRun";
            public const string HeaderMenuPublish = "HeaderMenuPublish";
            public const string HeaderMenuSave = "HeaderMenuSave";
            public const string HeaderMenuVersionControl = "HeaderMenuVersionControl";
            public const string HeaderMenuMobileTesting = "HeaderMenuMobileTesting";

            public const string DirectoryProjectItemAdd = "DirectoryProjectItemAdd";

            public const string ProjectNavigatorContextMenu = "ProjectNavigatorContextMenu";
            public const string DocumentTabsHeader = "DocumentTabsHeader";
            public const string DocumentTabsContextMenu = "DocumentTabsContextMenu";
            public const string CodeEditorContextMenu = "CodeEditorContextMenu";

            public const string UserMenu = "UserMenu";

            public const string FindReplace = "FindReplace";

            public const string VersionControlContextMenuCommandGroup = "VersionControlContextMenu";
            public const string TestNavigatorContextMenu = "TestNavigatorContextMenu";
        }

        /// <summary>
        /// Created in the constructor and never replaced, so the forwarding subscription made there
        /// stays valid for the group's life.
        /// </summary>
        private readonly ObservableCollection<IInteractionItem> children;

        public abstract string Identifier
        {
            get;
        }
        public virtual string Text
        {
            get
            {
                return null;
            }
        }
        public virtual string ToolTip
        {
            get
            {
                return null;
            }
        }
        public virtual string ImageUri
        {
            get
            {
                return null;
            }
        }
        public virtual bool TrackUsage
        {
            get
            {
                return false;
            }
        }
        public virtual string TrackCategory
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Defaults to None; CustomCommandGroup and ImportedCommandGroup override it from their
        /// constructor arguments or their export metadata.
        /// </summary>
        public virtual DefaultCommandBehavior DefaultBehavior
        {
            get
            {
                return DefaultCommandBehavior.None;
            }
        }
        public virtual InteractionItemVisibilityBehavior VisibilityBehavior
        {
            get
            {
                return InteractionItemVisibilityBehavior.Visible;
            }
        }
        public virtual IEnumerable<string> ParentGroups
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
        public virtual IEnumerable<string> ItemsAfter
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
        public virtual IEnumerable<string> ItemsBefore
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
        /// <summary>
        /// Returns the live collection, so a caller holding it sees later additions and removals.
        /// </summary>
        public IEnumerable<IInteractionItem> Children
        {
            get
            {
                return this.children;
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Protected, so groups are created through subclasses such as CustomCommandGroup and
        /// ImportedCommandGroup.
        /// </summary>
        protected CommandGroup()
        {
            this.children = new ObservableCollection<IInteractionItem>();
            this.children.CollectionChanged += this.OnChildrenCollectionChanged;
        }

        /// <summary>
        /// Passes the inner event arguments through unchanged, so the action, items and indexes
        /// match the children list.
        /// </summary>
        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            this.RaiseCollectionChanged(eventArgs);
        }

        public void AddItem(IInteractionItem item)
        {
            this.children.Add(item);
        }

        /// <summary>
        /// Removing an item that isn't present changes nothing and raises no event.
        /// </summary>
        public void RemoveItem(IInteractionItem item)
        {
            this.children.Remove(item);
        }

        /// <summary>
        /// Raises a single Reset notification rather than one removal per item.
        /// </summary>
        public void ClearItems()
        {
            this.children.Clear();
        }

        public IEnumerator<IInteractionItem> GetEnumerator()
        {
            return this.Children.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// The handler is copied first, which prevents a race with unsubscription between the check
        /// and the call.
        /// </summary>
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
