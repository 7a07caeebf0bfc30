/*
 * Syncs each row in the owner's row tracking root with a selected-items storage, setting
 * IsSelected to whether the row's Item is stored there.
 */
using System;
using System.Linq;
using Telerik.Windows.Data;
using Telerik.Windows.Data.Selection;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView.Selection
{
    internal class RowTrackingRootRowSelectionStateChanger : RowSelectionStateChanger
    {
        private readonly InternalSelectionItemsStorage selectedItems;
        
        /// <summary>
        /// Both arguments are required; a null one throws ArgumentNullException.
        /// </summary>
        public RowTrackingRootRowSelectionStateChanger(GridViewDataControl owner, InternalSelectionItemsStorage selectedItems)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            if (selectedItems == null)
            {
                throw new ArgumentNullException("selectedItems");
            }

            this.Owner = owner;
            this.selectedItems = selectedItems;
        }

        public GridViewDataControl Owner { get; private set; }

        /// <summary>
        /// A null tracking root changes nothing; otherwise every tracked row is set, so rows whose
        /// items left the storage are unselected as well.
        /// </summary>
        public override void UpdateRowSelectionState()
        {
            var trackingRoot = this.Owner.GetRowTrackingRoot();

            if (trackingRoot != null)
            {
                foreach (GridViewRowItem row in trackingRoot)
                {
                    row.IsSelected = this.selectedItems.Contains(row.Item);
                }
            }
        }
    }
}
