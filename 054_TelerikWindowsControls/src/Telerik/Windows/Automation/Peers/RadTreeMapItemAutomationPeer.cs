using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls.TreeMap;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// =======================================================================================
    ///     Provides the <see cref="RadTreeMapItem"/> peer for UI Automation Support.    
    /// =======================================================================================
    ///    [ISelectionItemProvider interface] The RadTreeMapItemAutomationPeer exposes the 
    ///   ISelectionItemProvider meta-data as required for UI Automation - provides 
    ///   custom selection behavior for the SelectionItem automation.
    ///  
    ///   [IValueProvider interface] The RadTreeMapItemAutomationPeer exposes the ValuePattern
    ///   meta-data as required for UI Automation- custom value behavior (i.e. gets the 
    ///   value from the corresponding RadTreeMapItem)
    /// </summary>
    public class RadTreeMapItemAutomationPeer : FrameworkElementAutomationPeer, ISelectionItemProvider, IValueProvider
    {
        /// <summary>
        /// Peer for one tile; the owner passed here is what every member below reads through
        /// OwningTreeMapItem.
        /// </summary>
        public RadTreeMapItemAutomationPeer(RadTreeMapItem owner)
            : base(owner)
        { }

        /// <summary>
        /// Gets the owning <see cref="RadTreeMapItem"/>.
        /// </summary>
        internal RadTreeMapItem OwningTreeMapItem
        {
            get
            {
                // Yields null if the owner is not a RadTreeMapItem, so callers that dereference it
                // directly assume a RadTreeMapItem owner.
                return this.Owner as RadTreeMapItem;
            }
        }

        ///<summary>
        /// Requests that the element represented by the provider become the only selected element
        ///in the container. Note that the TreeMap control allows only single selection, so the 
        /// element is added to selected elements (can be the only one as it is a single-select control)
        /// </summary>
        /// <exception cref="InvalidOperationException">Unable to add element to selection.</exception>
        void ISelectionItemProvider.AddToSelection()
        {
            // Refuses to add when any item is already selected, even this one, because the tree
            // map holds at most one selection.
            RadTreeMapBase parent = this.OwningTreeMapItem.ParentTreeMap;
            // A tile with no parent tree map has no selection container, so adding is rejected as
            // well.
            if (parent == null || parent.SelectedItem != null)
            {
                throw new InvalidOperationException("Cannot perform operation.");
            }
            this.OwningTreeMapItem.IsSelected = true;
        }

        ///<summary>
        /// Removes the element represented by the provider from the selection.
        /// </summary>
        void ISelectionItemProvider.RemoveFromSelection()
        {
            // Only clears this tile's flag; other tiles are not touched.
            this.OwningTreeMapItem.IsSelected = false;
        }

        ///<summary>
        /// Deselects any selected items and then selects the element represented by the provider.
        /// </summary>
        void ISelectionItemProvider.Select()
        {
            // Sets the flag directly and relies on the tile's own selection logic to drop any
            // previous selection, unlike AddToSelection, which throws instead.
            this.OwningTreeMapItem.IsSelected = true;
        }

        ///<summary>Gets an object that supports the control pattern provided by this peer.</summary>
        /// <returns>
        ///    <para>An object that supports the control pattern; otherwise, null if unimplemented.</para>
        ///</returns>
        /// <param name="patternInterface">Specifies the pattern to retrieve. </param>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only SelectionItem and Value are exposed; every other pattern yields null, not the
            // base class result.
            if (patternInterface == PatternInterface.SelectionItem || patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        ///     Returns the children elements as a list.
        /// </summary>
        /// <returns>
        ///     The list of child System.Windows.Automation.Peers. It can be null.
        /// </returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Starts from the visual children the base peer finds, then appends peers for the
            // generated child tiles.
            List<AutomationPeer> children = base.GetChildrenCore() ?? new List<AutomationPeer>();

            ItemCollection myITems = this.OwningTreeMapItem.Items;
            for (int i = 0; i < myITems.Count; i++)
            {
                // Items whose container has not been generated yet yield null and are skipped, so
                // unrealized tiles are absent from the tree.
                RadTreeMapItem child = this.OwningTreeMapItem.ItemContainerGenerator.ContainerFromIndex(i) as RadTreeMapItem;

                if (child != null)
                {
                    // Reuses a peer already attached to the element before creating one, so the
                    // same tile keeps one peer.
                    AutomationPeer itemAutomationPeer = FromElement(child);
                    if (itemAutomationPeer == null)
                    {
                        itemAutomationPeer = CreatePeerForElement(child);
                    }

                    children.Add(itemAutomationPeer);
                }
            }

            return children;
        }

        /// <summary>
        ///     Returns the class name for the associated element as a string.
        /// </summary>
        /// <returns>
        ///     Usually returns a class name.
        /// </returns>
        protected override string GetClassNameCore()
        {
            return "RadTreeMapItem";
        }

        /// <summary>
        ///     Returns a string that is a localized version of GetAutomationControlType,
        ///     in the case that the returned value is a generic <see cref="AutomationControlType.Custom"/>."/>.
        /// </summary>
        /// <returns>
        ///     The localized name of the control type. This is a simple string of 256 characters or less.
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "treemap item";
        }

        /// <summary>
        ///     Returns <see cref="AutomationControlType.TreeItem"/> in all of the cases.
        /// </summary>
        /// <returns>
        ///     The <see cref="AutomationControlType.TreeItem"/>.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.TreeItem;
        }

        /// <summary>
        ///     Returns the string "RadTreeMapItem".
        /// </summary>
        /// <returns>
        ///     The string "RadTreeMapItem".
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "RadTreeMapItem";
        }

        /// <summary>
        /// Sealed so derived peers cannot replace the serialized status that test tools read.
        /// </summary>
        protected sealed override string GetItemStatusCore()
        {
            var customProperties = this.GetCustomPropertyValuesCore();
            return customProperties.Serialize();
        }

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var owner = this.Owner as RadTreeMapItem;
            // The list is taken before the null check, so the header and items properties are listed
            // before any tile-specific values.
            List<PropertyValuePair> values = owner.ListHeaderedItemsControlProperties();
            // The tile values are added only when the owner really is a RadTreeMapItem.
            if (owner != null)
            {
                values.Add(new PropertyValuePair("Value", owner.Value));
                values.Add(new PropertyValuePair("ChildrenBackgroundBrush", owner.ChildrenBackgroundBrush));
                values.Add(new PropertyValuePair("ChildrenForegroundBrush", owner.ChildrenForegroundBrush));
                values.Add(new PropertyValuePair("ChildrenBorderBrush", owner.ChildrenBorderBrush));
                values.Add(new PropertyValuePair("IsHovered", owner.IsHovered));
                values.Add(new PropertyValuePair("IsSelected", owner.IsSelected));
            }

            return values;
        }
        #region IValueProvider Members

        /// <summary>
        /// The value is report-only; SetValue below always throws.
        /// </summary>
        bool IValueProvider.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the value of the owning item as a string.
        /// </summary>
        string IValueProvider.Value
        {
            get
            {
                if (this.OwningTreeMapItem != null)
                {
                    // Returns the boxed Value as text, e.g. a value of 12.5 reads as its ToString
                    // form.
                    return this.OwningTreeMapItem.Value.ToString();
                }

                return null;
            }
        }

        void IValueProvider.SetValue(string value)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ISelectionItemProvider Members

        /// <summary>
        /// Gets a value indicating whether this item is selected. 
        /// </summary>
        bool ISelectionItemProvider.IsSelected
        {
            get
            {
                return this.OwningTreeMapItem.IsSelected;
            }
        }

        /// <summary>
        /// Gets the selection container. 
        /// </summary>
        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                if (this.OwningTreeMapItem.ParentTreeMap != null)
                {
                    // Yields null when the parent has no peer created yet, so the container is
                    // reported as absent rather than created here.
                    AutomationPeer parentPeer = UIElementAutomationPeer.FromElement(this.OwningTreeMapItem.ParentTreeMap);
                    if (parentPeer != null)
                    {
                        return this.ProviderFromPeer(parentPeer);
                    }
                }
                return null;
            }            
        }
        #endregion
    }
}
