/*
 * Tree node for the configuration page hierarchy, each node wrapping one page descriptor and
 * showing its PageName. Children are built from descriptors, FindNode searches the subtree by
 * descriptor reference, and CompareTo orders sibling nodes by descending PagePriority.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Modules
{
    public class ConfigurationTreeNode : TreeItem<ConfigurationTreeNode>
    {
        private readonly IConfigurationPageDescriptor item;

        public IConfigurationPageDescriptor Item
        {
            get { return this.item; }
        }

        public override string DisplayName
        {
            get { return this.item.PageName; }
        }

        /// <summary>
        /// Gives a root node a fresh descriptor, so DisplayName has an object to read.
        /// </summary>
        public ConfigurationTreeNode()
            : this(new ConfigurationPageDescriptor())
        {
        }

        public ConfigurationTreeNode(IConfigurationPageDescriptor item)
        {
            this.item = item;
        }

        public ConfigurationTreeNode AddChild(IConfigurationPageDescriptor item)
        {
            var child = new ConfigurationTreeNode(item);
            base.AddChild(child);
            return child;
        }

        public void AddChildren(IEnumerable<IConfigurationPageDescriptor> items)
        {
            foreach (var item in items)
            {
                this.AddChild(item);
            }
        }

        public ConfigurationTreeNode FindNode(IConfigurationPageDescriptor item)
        {
            // Reference comparison, since == on an interface type cannot be overloaded; the search
            // is depth-first and returns the first match, or null when no node in the subtree
            // holds the descriptor.
            if (this.item == item)
            {
                return this;
            }

            foreach (var children in this.Children)
            {
                var foundNode = children.FindNode(item);
                if (foundNode != null)
                {
                    return foundNode;
                }
            }

            return null;
        }

        public override int CompareTo(TreeItem<ConfigurationTreeNode> other)
        {
            var nodeOther = other as ConfigurationTreeNode;
            if (nodeOther != null)
            {
                // Operands are swapped to sort descending: this priority 1 against other 5 gives
                // 5.CompareTo(1) = 1, so the higher-priority node comes first.
                return nodeOther.item.PagePriority.CompareTo(this.item.PagePriority);
            }
            else
            {
                return base.CompareTo(other);
            }
        }
    }
}
