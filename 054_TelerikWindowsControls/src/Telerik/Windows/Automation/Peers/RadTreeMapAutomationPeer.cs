using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeMap;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents the default UI Automation implementation for the <see cref="RadTreeMapBase"/> type.
    /// </summary>
    public abstract class RadTreeMapBaseAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer, System.Windows.Automation.Provider.ISelectionProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadTreeMapBaseAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        protected RadTreeMapBaseAutomationPeer(Controls.TreeMap.RadTreeMapBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Selection is single-item and optional, which matches GetSelection returning at most one
        /// element or an empty array.
        /// </summary>
        bool System.Windows.Automation.Provider.ISelectionProvider.CanSelectMultiple
        {
            get
            {
                return false;
            }
        }

        bool System.Windows.Automation.Provider.ISelectionProvider.IsSelectionRequired
        {
            get
            {
                return false;
            }
        }

        internal Controls.TreeMap.RadTreeMapBase OwningTreeMap
        {
            get
            {
                return this.Owner as Controls.TreeMap.RadTreeMapBase;
            }
        }       

        /// <summary>
        /// Gets the control pattern for the element associated with this automation peer.
        /// </summary>
        /// <param name="patternInterface">The pattern exposed.</param>
        /// <returns>This member, The pattern exposed.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only the Selection pattern is exposed. Every other pattern returns null, and the
            // base implementation is not consulted.
            if (patternInterface == System.Windows.Automation.Peers.PatternInterface.Selection)
            {
                return this;
            }

            return null;
        }

        System.Windows.Automation.Provider.IRawElementProviderSimple[] System.Windows.Automation.Provider.ISelectionProvider.GetSelection()
        {
            System.Windows.Automation.Provider.IRawElementProviderSimple[] items = null;
            
            if (this.OwningTreeMap != null)
            {
                // SingleOrDefault expects at most one selected item. Two selected items make it
                // throw.
                var selectedItem = this.OwningTreeMap.GetChildren<RadTreeMapItem>().Where(item => item.IsSelected).SingleOrDefault();
                if (selectedItem != null)
                {
                    // An item without an existing peer is left out of the selection instead of
                    // having a peer created for it.
                    var peer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(selectedItem);

                    if (peer != null)
                    {
                        items = new[] { this.ProviderFromPeer(peer) };
                    }
                }
            }  

            if (items == null)
            {
                // An empty array is returned rather than null when nothing is selected or no peer
                // exists.
                items = new System.Windows.Automation.Provider.IRawElementProviderSimple[] { };
            }                       

            return items;
        }

        internal virtual List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var owner = this.Owner as RadTreeMapBase;
            // ListControlProperties is called on owner before the null check below.
            List<PropertyValuePair> list = owner.ListControlProperties();
            // The selection and hover settings are added on top of the list-control properties.
            // Subclasses add further entries after these.
            if (owner != null)
            {
                list.Add(new PropertyValuePair("SelectedValue", owner.SelectedValue));
                list.Add(new PropertyValuePair("SelectedValuePath", owner.SelectedValuePath));
                list.Add(new PropertyValuePair("IsSelectionEnabled", owner.IsSelectionEnabled));
                list.Add(new PropertyValuePair("IsHoverEnabled", owner.IsHoverEnabled));
            }
            return list;
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Windows.Automation.Peers.AutomationControlType"/> enumeration value, defaults to <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Tree"/>.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Tree;
        }

        /// <summary>
        /// Gets or sets a list of child UI automation elements.
        /// </summary>
        /// <returns>
        /// A list of child elements.
        /// </returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var childrenCol = new List<AutomationPeer>();

            // Only the root item is exposed as a direct child. Deeper items are reached through
            // the root's own peer.
            if (this.OwningTreeMap == null || this.OwningTreeMap.RootItem == null)
            {
                return childrenCol;
            }

            RadTreeMapItem root = this.OwningTreeMap.RootItem;

            var rootPeer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(root);
            if (rootPeer == null)
            {
                // A peer is created on demand so that the root is still listed when none exists
                // yet.
                rootPeer = System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(root);
            }

            childrenCol.Add(rootPeer);

            return childrenCol;
        }

        /// <summary>
        /// Retrieves a string that describes the expected user input.
        /// </summary>
        /// <returns>
        /// The string that contains a concise description of what kind of input the user can provide to this control.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "RadTreeMapBase";
        }

        /// <summary>
        /// Gets the control status.
        /// </summary>
        /// <returns>the Control status.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // The item status is the serialized property list. It is sealed, so subclasses extend
            // it through GetCustomPropertyValuesCore instead.
            List<PropertyValuePair> list = this.GetCustomPropertyValuesCore();
            return list.Serialize();
        }
    }

    /// <summary>
    /// Represents the default UI Automation implementation for the <see cref="RadPivotMap"/> type.
    /// </summary>
    public class RadPivotMapAutomationPeer : RadTreeMapBaseAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadPivotMapAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RadPivotMapAutomationPeer(RadPivotMap owner)
            : base(owner)
        {
        }

        internal override List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            var owner = this.Owner as RadPivotMap;

            // The base entries come first and the pivot-specific paths and formats are appended
            // after them.
            List<PropertyValuePair> list = base.GetCustomPropertyValuesCore();
            if (owner != null)
            {
                list.Add(new PropertyValuePair("ValuePath", owner.ValuePath));
                list.Add(new PropertyValuePair("LabelPath", owner.LabelPath));
                list.Add(new PropertyValuePair("LabelFormat", owner.LabelFormat));
                list.Add(new PropertyValuePair("ToolTipPath", owner.ToolTipPath));
                list.Add(new PropertyValuePair("ToolTipFormat", owner.ToolTipFormat));
            }
            return list;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "RadPivotMap";
        }

        /// <summary>
        /// Gets the control type.
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            return "pivot map";
        }

        /// <summary>
        /// Gets the help text.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            return "RadPivotMap";
        }
    }

    /// <summary>
    /// Represents the default UI Automation implementation for the <see cref="RadTreeMap"/> type.
    /// </summary>
    public class RadTreeMapAutomationPeer : RadTreeMapBaseAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadTreeMapAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RadTreeMapAutomationPeer(RadTreeMap owner)
            : base(owner)
        {           
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "RadTreeMap";
        }

        /// <summary>
        /// Gets the control type.
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            return "tree map";
        }

        /// <summary>
        /// Gets the help text.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            return "RadTreeMap";
        }
    }       
}
