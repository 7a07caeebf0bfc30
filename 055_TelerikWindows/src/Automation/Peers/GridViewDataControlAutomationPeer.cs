namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Data;

    /// <summary>
    /// Automation of a grid: one data item peer per item (kept while the item stays, so clients see
    /// the same element when rows are recycled), and the grid's settings as item status.
    /// </summary>
    public abstract class GridViewDataControlAutomationPeer : FrameworkElementAutomationPeer
    {
        protected GridViewDataControlAutomationPeer(GridViewDataControl owner)
            : base(owner)
        {
            this.CachedPeers = new AutomationPeerStorage<object, DataItemAutomationPeer>();
        }

        internal AutomationPeerStorage<object, DataItemAutomationPeer> CachedPeers { get; private set; }

        internal GridViewDataControl OwnerGridViewDataControl
        {
            get { return this.Owner as GridViewDataControl; }
        }

        /// <summary>
        /// Gets the items of the grid.
        /// </summary>
        internal DataItemCollection Items
        {
            get { return this.OwnerGridViewDataControl != null ? this.OwnerGridViewDataControl.Items : null; }
        }

        /// <summary>
        /// Makes the peer of one data item.
        /// </summary>
        public abstract DataItemAutomationPeer CreateDataItemAutomationPeer(object dataItem);

        /// <summary>
        /// The peers of the items, made on first request and reused after.
        /// </summary>
        protected List<AutomationPeer> GetItemPeers()
        {
            var result = new List<AutomationPeer>();
            var items = this.Items;
            if (items == null)
            {
                return result;
            }

            foreach (var item in items.Cast<object>().ToList())
            {
                if (item == null)
                {
                    continue;
                }

                var peer = this.CachedPeers.FindPeer(item);
                if (peer == null)
                {
                    peer = this.CreateDataItemAutomationPeer(item);
                    this.CachedPeers[item] = peer;
                }

                result.Add(peer);
            }

            return result;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            return this.GetItemPeers();
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.DataGrid;
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override string GetNameCore()
        {
            var name = base.GetNameCore();
            return string.IsNullOrEmpty(name) ? this.Owner.GetType().Name : name;
        }

        protected override string GetItemStatusCore()
        {
            return this.GetBaseItemStatusProperties() + this.OwnerGridViewDataControl.GetBaseControlItemStatus();
        }

        /// <summary>
        /// The grid's settings as status text: each value followed by "!#".
        /// </summary>
        protected string GetBaseItemStatusProperties()
        {
            var grid = this.OwnerGridViewDataControl;
            if (grid == null)
            {
                return string.Empty;
            }

            return string.Format(
                "{0}!#{1}!#{2}!#{3}!#",
                grid.SelectionMode,
                grid.SelectionUnit,
                grid.IsReadOnly,
                grid.Items.Count);
        }
    }

    /// <summary>
    /// Automation of one data item of a grid.
    /// </summary>
    public class GridViewDataItemAutomationPeer : DataItemAutomationPeer
    {
        public GridViewDataItemAutomationPeer(object dataItem, GridViewDataControlAutomationPeer dataControlAutomationPeer)
            : base(dataItem, dataControlAutomationPeer)
        {
        }

        /// <summary>
        /// The peer of the item's row when the row is realized, else none.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            var rowPeer = this.RowPeer;
            return rowPeer != null ? rowPeer.GetPattern(patternInterface) : null;
        }

        /// <summary>
        /// The children of the item's row (its cells) when the row is realized.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var rowPeer = this.RowPeer;
            return rowPeer != null ? rowPeer.GetChildren() : new List<AutomationPeer>();
        }

        private AutomationPeer RowPeer
        {
            get
            {
                var row = this.OwnerRow;
                return row != null ? UIElementAutomationPeer.CreatePeerForElement(row) : null;
            }
        }
    }
}
