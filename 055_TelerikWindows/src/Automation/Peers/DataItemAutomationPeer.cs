/*
 * Defines an abstract automation peer that stands for one data item rather than for a UI element.
 * It keeps the item and the grid's peer, which are both set once in the constructor, and it finds
 * the item's row container again on each query. Most queries are forwarded to that row's peer, and
 * when no row is realized they return fixed defaults such as empty strings, null, false or a NaN
 * point. Name, class name, help text and automation ID all come from the item's ToString. Derived
 * peers build cell peers through CreateCellAutomationPeer, which stamps each cell peer with its
 * row and column position.
 */
namespace Telerik.Windows.Automation.Peers
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Represents an automation peer for data items.
    /// </summary>
    public abstract class DataItemAutomationPeer : AutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataItemAutomationPeer"/> class.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <param name="dataControlAutomationPeer">The data control automation peer.</param>
        protected DataItemAutomationPeer(object dataItem, GridViewDataControlAutomationPeer dataControlAutomationPeer)
        {
            // Both arguments are checked before any state is assigned, so a peer never exists
            // without an item and a grid peer.
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            if (dataControlAutomationPeer == null)
            {
                throw new ArgumentNullException("dataControlAutomationPeer");
            }

            this.DataItem = dataItem;
            this.DataControlAutomationPeer = dataControlAutomationPeer;
        }

        /// <summary>
        /// Assigned only in the constructor, so the item a peer represents never changes.
        /// </summary>
        internal object DataItem { get; private set; }

        internal GridViewDataControlAutomationPeer DataControlAutomationPeer { get; private set; }

        internal virtual GridViewRow OwnerRow
        {
            get
            {
                GridViewRow row = null;

                // The grid control may be absent, in which case no row can be found and the
                // property yields null.
                BaseItemsControl owner = this.DataControlAutomationPeer.OwnerGridViewDataControl;
                if (owner != null)
                {
                    // When grouped items render flat, the row is found by walking the grid's
                    // visual descendants for the first GridViewRow whose Item is this exact
                    // object; the comparison is by reference because both sides are typed object.
                    if (owner.GroupRenderMode == GroupRenderMode.Flat && owner.Items.IsGrouped)
                    {
                        row = owner.ChildrenOfType<GridViewRow>().FirstOrDefault(r => r.Item == this.DataItem);
                    }
                    else
                    {
                        // Otherwise the container generator maps the item to its container, and
                        // the as-cast yields null when there is no container or it is not a
                        // GridViewRow.
                        row = owner.ItemContainerGenerator.ContainerFromItem(this.DataItem) as GridViewRow;
                    }
                }

                return row;
            }
        }

        /// <summary>
        /// Recomputed on every access with no caching, so each guarded forwarding method below
        /// repeats the row lookup for the check and again for the call.
        /// </summary>
        internal virtual GridViewRowAutomationPeer OwnerRowPeer
        {
            get
            {
                GridViewRowAutomationPeer peer = null;

                GridViewRow row = this.OwnerRow;
                if (row != null)
                {
                    // Yields null when the row's peer is not a GridViewRowAutomationPeer.
                    peer = UIElementAutomationPeer.CreatePeerForElement(row) as GridViewRowAutomationPeer;
                }

                return peer;
            }
        }

        /// <inheritdoc />
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataItem;
        }

        /// <summary>
        /// Creates the automation peer for the specified element, and sets the automation ID, row, column index, and the column/row spans.
        /// </summary>
        /// <param name="owner">The element to create the peer for.</param>
        /// <param name="column">The column.</param>
        /// <returns>The automation peer.</returns>
        protected virtual AutomationPeer CreateCellAutomationPeer(UIElement owner, int column)
        {
            // The direct cast throws InvalidCastException when the element's peer has a different
            // type, while a null peer passes through and is returned as null.
            GridViewCellAutomationPeer peer = (GridViewCellAutomationPeer)UIElementAutomationPeer.CreatePeerForElement(owner);

            if (this.DataControlAutomationPeer != null && peer != null)
            {
                // Row is the item's position in the grid peer's Items, and Column is whatever the
                // caller passes. For example, the third item with column 2 gives Row 2 and Column
                // 2, with both spans left at 0.
                peer.Row = this.DataControlAutomationPeer.Items.IndexOf(this.DataItem);
                peer.Column = column;
                peer.ColumnSpan = 0;
                peer.RowSpan = 0;
            }

            return peer;
        }

        /// <summary>
        /// Maps the item to its container only through the grid's generator, returning null when
        /// the grid peer's owner is not a GridViewDataControl or when the item has no realized
        /// container.
        /// </summary>
        internal UIElement GetParentElement()
        {
            UIElement element = null;

            GridViewDataControlAutomationPeer peer = this.DataControlAutomationPeer;
            if (peer != null)
            {
                GridViewDataControl parent = peer.Owner as GridViewDataControl;
                if (parent != null)
                {
                    element = parent.ItemContainerGenerator.ContainerFromItem(this.DataItem) as UIElement;
                }
            }

            return element;
        }

        /// <summary>
        /// Returns the parent element peer.
        /// </summary>
        /// <returns>Returns the parent element peer.</returns>
        protected internal virtual AutomationPeer GetParentElementPeer()
        {
            // When the container supplies no peer of its own, a generic framework-element or
            // UI-element peer is built, so any realized container always yields a peer.
            AutomationPeer peer = null;

            UIElement element = this.GetParentElement();
            if (element != null)
            {
                peer = UIElementAutomationPeer.CreatePeerForElement(element);
                if (peer == null)
                {
                    FrameworkElement fe = element as FrameworkElement;
                    if (fe != null)
                    {
                        peer = new FrameworkElementAutomationPeer(fe);
                    }
                    else
                    {
                        peer = new UIElementAutomationPeer(element);
                    }
                }
            }

            return peer;
        }

        /// <inheritdoc />
        protected override string GetAcceleratorKeyCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetAcceleratorKey();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override string GetAccessKeyCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetAccessKey();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override string GetAutomationIdCore()
        {
            // The ID is the item's ToString, so two items with the same text share one automation
            // ID.
            if (this.DataItem != null)
            {
                return this.DataItem.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override System.Windows.Rect GetBoundingRectangleCore()
        {
            // Reports an empty rectangle because the peer has no visual of its own.
            return new Rect();
        }

        /// <inheritdoc />
        protected override string GetClassNameCore()
        {
            if (this.DataItem != null)
            {
                return this.DataItem.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override string GetLocalizedControlTypeCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetLocalizedControlType();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override Point GetClickablePointCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetClickablePoint();
            }
            else
            {
                // A point of NaN coordinates tells clients that no clickable point exists while
                // the row is not realized.
                return new Point(double.NaN, double.NaN);
            }
        }

        /// <inheritdoc />
        protected override string GetHelpTextCore()
        {
            if (this.DataItem != null)
            {
                return this.DataItem.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override string GetItemStatusCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetItemStatus();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override string GetItemTypeCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetItemType();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override AutomationPeer GetLabeledByCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetLabeledBy();
            }
            else
            {
                return null;
            }
        }

        /// <inheritdoc />
        protected override string GetNameCore()
        {
            if (this.DataItem != null)
            {
                return this.DataItem.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        protected override AutomationOrientation GetOrientationCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.GetOrientation();
            }
            else
            {
                return AutomationOrientation.None;
            }
        }

        /// <inheritdoc />
        protected override bool HasKeyboardFocusCore()
        {
            // Without a realized row, the item reports that it has no keyboard focus.
            return this.OwnerRowPeer != null && this.OwnerRowPeer.HasKeyboardFocus();
        }

        /// <inheritdoc />
        protected override bool IsContentElementCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.IsContentElement();
            }
            else
            {
                // Without a row, the item still counts as a content element, and
                // IsControlElementCore below likewise defaults to true.
                return true;
            }
        }

        /// <inheritdoc />
        protected override bool IsControlElementCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.IsControlElement();
            }
            else
            {
                return true;
            }
        }

        /// <inheritdoc />
        protected override bool IsEnabledCore()
        {
            // An item without a realized row reports itself as disabled.
            return this.OwnerRowPeer != null && this.OwnerRowPeer.IsEnabled();
        }

        /// <inheritdoc />
        protected override bool IsKeyboardFocusableCore()
        {
            return this.OwnerRowPeer != null && this.OwnerRowPeer.IsKeyboardFocusable();
        }

        /// <inheritdoc />
        protected override bool IsOffscreenCore()
        {
            if (this.OwnerRowPeer != null)
            {
                return this.OwnerRowPeer.IsOffscreen();
            }
            else
            {
                // An item with no realized row is reported as offscreen.
                return true;
            }
        }

        /// <inheritdoc />
        protected override bool IsPasswordCore()
        {
            return this.OwnerRowPeer != null && this.OwnerRowPeer.IsPassword();
        }

        /// <inheritdoc />
        protected override bool IsRequiredForFormCore()
        {
            return this.OwnerRowPeer != null && this.OwnerRowPeer.IsRequiredForForm();
        }

        /// <inheritdoc />
        protected override void SetFocusCore()
        {
            // Without a realized row, the focus request is dropped without an error.
            if (this.OwnerRowPeer != null)
            {
                this.OwnerRowPeer.SetFocus();
            }
        }

        internal void RaiseAutomationIsSelectedChanged(bool isSelected)
        {
            // The old value is taken as the opposite of the new one, so callers should raise this
            // only when the selection state actually flips.
            this.RaisePropertyChangedEvent(SelectionItemPatternIdentifiers.IsSelectedProperty, !isSelected, isSelected);
        }
    }
}
