/*
 * Defines automation peers for a cell's edit actions and for the grid control itself.
 * EditActionAutomationPeer is a button-like peer that supports only Invoke and takes most of its
 * properties from the cell peer it belongs to. Its begin, cancel and commit subclasses each run
 * their edit call on that cell, then let the base invalidate the cell peer and raise
 * StructureChanged. RadGridViewAutomationPeer reports the grid as a DataGrid, creates a
 * GridViewDataItemAutomationPeer for each data item, and can point a row's peer at the cached peer
 * of its item.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Threading;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Automation.Peers
{
    internal abstract class EditActionAutomationPeer<T> : AutomationPeer, IInvokeProvider where T : AutomationPeer
    {
        /// <summary>
        /// Serves as the class name, item type, help text and name of the action peer, so each
        /// subclass names itself in one place.
        /// </summary>
        internal abstract string Name
        {
            get;
        }

        public EditActionAutomationPeer(T owner)
        {
            this.OwnerEditPeer = owner;
        }

        public T OwnerEditPeer { get; private set; }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Any pattern other than Invoke yields null; there is no fallback to a base
            // implementation.
            if (patternInterface == PatternInterface.Invoke)
            {
                return this;
            }

            return null;
        }

        internal virtual void Invoke()
        {
            // Invalidating the owner peer and raising StructureChanged after the edit call lets
            // automation clients re-read the cell peer once its edit state has changed.
            this.OwnerEditPeer.InvalidatePeer();
            this.OwnerEditPeer.RaiseAutomationEvent(AutomationEvents.StructureChanged);
        }

        protected override string GetAcceleratorKeyCore()
        {
            return this.OwnerEditPeer.GetAcceleratorKey();
        }

        protected override string GetAccessKeyCore()
        {
            return this.OwnerEditPeer.GetAccessKey();
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }

        /// <summary>
        /// With no automation id and no children, the action peer is a leaf known only by its name.
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            return null;
        }

        /// <summary>
        /// Bounding rectangle, clickable point, focus, enabled and offscreen states are all those
        /// of the owning cell peer, so the action is reported at the cell's location.
        /// </summary>
        protected override System.Windows.Rect GetBoundingRectangleCore()
        {
            return this.OwnerEditPeer.GetBoundingRectangle();
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            return null;
        }

        protected override string GetClassNameCore()
        {
            return this.Name;
        }

        protected override Point GetClickablePointCore()
        {
            return this.OwnerEditPeer.GetClickablePoint();
        }

        protected override string GetHelpTextCore()
        {
            return this.Name;
        }

        protected override string GetItemStatusCore()
        {
            return this.OwnerEditPeer.GetItemStatus();
        }

        protected override string GetItemTypeCore()
        {
            return this.Name;
        }

        protected override AutomationPeer GetLabeledByCore()
        {
            return this.OwnerEditPeer.GetLabeledBy();
        }

        protected override string GetNameCore()
        {
            return this.Name;
        }

        protected override System.Windows.Automation.Peers.AutomationOrientation GetOrientationCore()
        {
            return this.OwnerEditPeer.GetOrientation();
        }

        protected override bool HasKeyboardFocusCore()
        {
            return this.OwnerEditPeer.HasKeyboardFocus();
        }

        protected override bool IsContentElementCore()
        {
            return false;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override bool IsEnabledCore()
        {
            return this.OwnerEditPeer.IsEnabled();
        }

        /// <summary>
        /// The action itself never takes keyboard focus, and SetFocusCore does nothing.
        /// </summary>
        protected override bool IsKeyboardFocusableCore()
        {
            return false;
        }

        protected override bool IsOffscreenCore()
        {
            return this.OwnerEditPeer.IsOffscreen();
        }

        protected override bool IsPasswordCore()
        {
            return this.OwnerEditPeer.IsPassword();
        }

        protected override bool IsRequiredForFormCore()
        {
            return false;
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return this.OwnerEditPeer.GetLocalizedControlType();
        }

        protected override void SetFocusCore()
        {
        }

        /// <summary>
        /// The explicit interface member forwards to the internal virtual Invoke. Subclasses
        /// override that one method and still reach the base refresh through base.Invoke.
        /// </summary>
        void IInvokeProvider.Invoke()
        {
            Invoke();
        }
    }

    class CellBeginEditAutomationPeer : EditActionAutomationPeer<GridViewCellAutomationPeer>
    {
        public CellBeginEditAutomationPeer(GridViewCellAutomationPeer ownerCellPeer)
            : base(ownerCellPeer)
        {
        }

        internal override string Name
        {
            get { return "BeginEdit"; }
        }

        internal override void Invoke()
        {
            // Edit mode is started on the cell itself, while cancel and commit go through the
            // parent data control.
            GridViewCell cell = this.OwnerEditPeer.OwnerCell;
            cell.BeginEdit();
            base.Invoke();
        }
    }

    class CellCancelEditAutomationPeer : EditActionAutomationPeer<GridViewCellAutomationPeer>
    {
        public CellCancelEditAutomationPeer(GridViewCellAutomationPeer ownerCellPeer)
            : base(ownerCellPeer)
        {
        }

        internal override string Name
        {
            get { return "CancelEdit"; }
        }

        internal override void Invoke()
        {
            GridViewCell cell = this.OwnerEditPeer.OwnerCell;
            // When the cell has no parent data control the cancel is skipped, but the owner peer
            // is still refreshed.
            if (cell.ParentDataControl != null)
            {
                cell.ParentDataControl.CancelCellEdit(cell);
            }

            base.Invoke();
        }
    }

    class CellCommitEditAutomationPeer : EditActionAutomationPeer<GridViewCellAutomationPeer>
    {
        internal CellCommitEditAutomationPeer(GridViewCellAutomationPeer ownerCellPeer)
            : base(ownerCellPeer)
        {
        }

        internal override string Name
        {
            get { return "CommitEdit"; }
        }

        internal override void Invoke()
        {
            GridViewCell cell = this.OwnerEditPeer.OwnerCell;
            if (cell.ParentDataControl != null)
            {
                // The commit also goes through the parent data control, here with the cell and
                // true. As with cancel, the refresh runs even when there is no parent control.
                cell.ParentDataControl.CommitCellEdit(cell, true);
            }

            base.Invoke();
        }
    }

    public class RadGridViewAutomationPeer : GridViewDataControlAutomationPeer
    {
        protected override string GetHelpTextCore()
        {
            return "RadGridView";
        }

        protected override string GetItemStatusCore()
        {
            // Without an owning data control the status is an empty string instead of the base
            // status.
            if (this.OwnerGridViewDataControl != null)
            {
                return base.GetItemStatusCore();
            }

            return string.Empty;
        }

        public RadGridViewAutomationPeer(RadGridView owner)
			: base(owner)
        {
            // GetItemPeers runs during construction, so it happens as soon as the peer exists
            // rather than on a client's first query.
            GetItemPeers();
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataGrid;
        }

        public override DataItemAutomationPeer CreateDataItemAutomationPeer(object dataItem)
		{
			// Each data item gets a GridViewDataItemAutomationPeer tied to this grid peer.
			return new GridViewDataItemAutomationPeer(dataItem, this);
		}

        internal void UpdateRowPeerEventsSource(GridViewRow row)
        {
            if (row == null)
            {
                return;
            }

            // FromElement returns only an already created peer, so a row whose peer was never
            // created is left alone. The events source is set only when both the row peer and the
            // cached peer for the row's item exist. Events from the row peer are then raised
            // through that data item peer.
            var rowPeer = UIElementAutomationPeer.FromElement(row) as GridViewRowAutomationPeer;
            var cachedPeer = this.CachedPeers.FindPeer(row.Item);
            if (rowPeer != null && cachedPeer != null)
            {
                rowPeer.EventsSource = cachedPeer;
            }
        }
    }
}
