/*
 * Stores a set of grid cells as a list of rectangular CellRegion blocks, where a cell's column is
 * its column's DisplayIndex and its row is its item's index in Owner.Items. GridViewCellInfo
 * objects are built only when a cell is read through the indexer or an enumerator. Adding and
 * removing cells split, trim and merge regions so that no two regions overlap. The OnItem* and
 * OnColumn* hooks move regions to follow inserts, removals, replacements and moves in the owner's
 * Items and Columns. Changes are reported through CellsChanged as small collections of added or
 * removed cells, and SuspendNotifications can silence them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Helpers;


namespace Telerik.Windows.Controls.GridView.Selection
{
    /// <summary>
    /// Count, the indexer and enumeration add up or walk region sizes, so they rely on the stored
    /// regions never overlapping; AddValidatedRegionCore keeps that true by cutting new cells down
    /// to the parts not already covered.
    /// </summary>
    internal class CellInfoCollection : IList<GridViewCellInfo>
    {
        /// <summary>
        /// Live list of non-overlapping blocks, in insertion and merge order; its order sets the
        /// order of the indexer and of enumeration.
        /// </summary>
        private List<CellRegion> regions;

        private NotifyCellInfoCollectionChangedEventHandler cellsChanged;

        internal event NotifyCellInfoCollectionChangedEventHandler CellsChanged
        {
            add
            {
                NotifyCellInfoCollectionChangedEventHandler oldHandler = this.cellsChanged;
                NotifyCellInfoCollectionChangedEventHandler newHandler = null;
                NotifyCellInfoCollectionChangedEventHandler loadedTemp;
                // Lock-free subscribe: the combined delegate is stored only if the field still
                // holds the value it was built from; otherwise the loop rebuilds from the newer
                // value, so a handler added at the same moment from another thread is not lost.
                do
                {
                    loadedTemp = oldHandler;
                    newHandler = (NotifyCellInfoCollectionChangedEventHandler)System.Delegate.Combine(loadedTemp, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<NotifyCellInfoCollectionChangedEventHandler>(ref this.cellsChanged, newHandler, loadedTemp);
                } while (oldHandler != loadedTemp);
            }
            remove
            {
                NotifyCellInfoCollectionChangedEventHandler oldHandler = this.cellsChanged;
                NotifyCellInfoCollectionChangedEventHandler newHandler = null;
                NotifyCellInfoCollectionChangedEventHandler loadedTemp;
                // Same compare-and-retry loop as add, using Delegate.Remove.
                do
                {
                    loadedTemp = oldHandler;
                    newHandler = (NotifyCellInfoCollectionChangedEventHandler)System.Delegate.Remove(loadedTemp, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<NotifyCellInfoCollectionChangedEventHandler>(ref this.cellsChanged, newHandler, loadedTemp);
                } while (oldHandler != loadedTemp);
            }
        }

        public CellInfoCollection(GridViewDataControl owner)
            : this(owner, null)
        {
        }

        /// <summary>
        /// The given regions are copied into a new list, so later changes to the source sequence do
        /// not affect this collection; they are taken as they are, without clipping or overlap
        /// checks.
        /// </summary>
        internal CellInfoCollection(GridViewDataControl owner, IEnumerable<CellRegion> regions)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.NotificationsAreEnabled = true;
            this.Owner = owner;
            this.CellValidator = new CellInfoCollectionCellValidator(this);
            this.InitializeRegions(regions);
        }

        private void InitializeRegions(IEnumerable<CellRegion> r)
        {
            if (r != null)
            {
                this.regions = new List<CellRegion>(r);
            }
            else
            {
                this.regions = new List<CellRegion>();
            }
        }

        public GridViewDataControl Owner { get; private set; }

        public ICellInfoValidator CellValidator { get; set; }

        /// <summary>
        /// Summed on every call, so the cost grows with the number of regions; the total is only
        /// correct while regions do not overlap.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (CellRegion r in this.regions)
                {
                    count += r.Size;
                }

                return count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsEmpty
        {
            get
            {
                return this.Count <= 0;
            }
        }

        /// <summary>
        /// A new read-only wrapper over the live list, not a snapshot: it reflects later changes to
        /// this collection.
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<CellRegion> Regions { get { return new System.Collections.ObjectModel.ReadOnlyCollection<CellRegion>(this.regions); } }

        /// <summary>
        /// Returns (0, 0) for an empty collection, because GetBoundingRegion would otherwise start
        /// from int.MaxValue minimums.
        /// </summary>
        internal CellLocation UpperLeftCellLocation
        {
            get
            {
                if (this.IsEmpty)
                {
                    return new CellLocation(0, 0);
                }

                CellRegion boundingRegion = this.GetBoundingRegion();
                return new CellLocation(boundingRegion.Left, boundingRegion.Top);
            }
        }

        private bool NotificationsAreEnabled { get; set; }

        /// <summary>
        /// The range check runs Count, which sums all regions; the lookup then walks the regions
        /// again through ConvertIndexToLocation.
        /// </summary>
        public GridViewCellInfo this[int index]
        {
            get
            {
                if (index < 0 || index >= this.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return this.GetCellInfoFromIndex(index);
            }

            set
            {
                throw new NotSupportedException("Collection does not support index changes");
            }
        }

        /// <summary>
        /// Changes made while suspended are not queued: OnCellsChanged drops them, and
        /// ResumeNotifications only turns the flag back on.
        /// </summary>
        public void SuspendNotifications()
        {
            this.NotificationsAreEnabled = false;
        }

        public void ResumeNotifications()
        {
            this.NotificationsAreEnabled = true;
        }

        public int IndexOf(GridViewCellInfo item)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, GridViewCellInfo item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The cell must pass the validator and must not already be present; either failure throws
        /// ArgumentException before anything changes.
        /// </summary>
        public void Add(GridViewCellInfo cellInfo)
        {
            if (!this.CellValidator.IsPublicCellValid(cellInfo))
            {
                throw new ArgumentException("Cell is not valid", "cellInfo");
            }

            if (this.Contains(cellInfo))
            {
                throw new ArgumentException("Cell is already in the collection", "cellInfo");
            }

            this.AddValidatedCell(cellInfo);
        }

        /// <summary>
        /// A single cell becomes a one-cell region, so it goes through the same clip, trim and
        /// merge path as any block.
        /// </summary>
        private void AddValidatedCell(GridViewCellInfo cellInfo)
        {
            CellLocation cellPoint = this.ConvertToCellLocation(cellInfo);
            CellRegion region = cellPoint.ToRegion();
            this.AddRegionAndNotify(region);
        }

        public void Clear()
        {
            if (!this.IsEmpty)
            {
                // The old cells are copied into their own list before the live list is cleared, so
                // the removed-cells argument still holds them when the event fires.
                CellInfoCollection oldCells = new CellInfoCollection(this.Owner, this.regions);
                this.regions.Clear();
                this.OnCellsChanged(CellInfoCollectionChangeType.Normal, null, oldCells);
                // Runs after the event, so handlers that read cells during the event may still use
                // the row/item cache.
                this.ClearCache();
            }
        }

        internal void ClearCache()
        {
            this.cachedCellInfoItem = this.cachedItem = null;
            this.cachedRowIndex = null;
        }

        /// <summary>
        /// No CellsChanged event is raised; each region is clipped, trimmed and merged like any
        /// add.
        /// </summary>
        internal void AddRegions(IEnumerable<CellRegion> regionsToAdd)
        {
            foreach (CellRegion region in regionsToAdd)
            {
                this.AddRegionCore(region);
            }
        }

        /// <summary>
        /// Every region keeps its Top, Width and Height but is placed at the given column;
        /// OnColumnMoved uses this to put a moved column's cells back.
        /// </summary>
        internal void AddRegionsToNewColumnIndex(IEnumerable<CellRegion> regionsToAdd, int columnIndex)
        {
            foreach (CellRegion region in regionsToAdd)
            {
                this.AddRegionCore(new CellRegion(columnIndex, region.Top, region.Width, region.Height));
            }
        }

        internal void AddRegionsToNewItemIndex(IEnumerable<CellRegion> regionsToAdd, int itemIndex)
        {
            foreach (CellRegion region in regionsToAdd)
            {
                this.AddRegionCore(new CellRegion(region.Left, itemIndex, region.Width, region.Height));
            }
        }

        /// <summary>
        /// Only the cells that were not already present are reported as added, because
        /// AddRegionCore returns the trimmed pieces rather than the requested region.
        /// </summary>
        internal void AddRegionAndNotify(CellRegion regionToAdd)
        {
            IList<CellRegion> addedRegions = this.AddRegionCore(regionToAdd);
            this.OnCellsChanged(CellInfoCollectionChangeType.Normal, new CellInfoCollection(this.Owner, addedRegions), null);
        }

        internal void AddRegion(CellRegion regionToAdd)
        {
            this.AddRegionAndNotify(regionToAdd);
        }

        /// <summary>
        /// Neither raises CellsChanged nor resets the row/item cache, unlike Clear.
        /// </summary>
        internal void ClearNoNotifications()
        {
            this.regions.Clear();
        }

        internal void RemoveRegions(IEnumerable<CellRegion> regionsToRemove)
        {
            foreach (CellRegion region in regionsToRemove)
            {
                this.RemoveRegion(region);
            }
        }

        internal void RemoveRegion(CellRegion regionToRemove)
        {
            this.RemoveRegionAndNotify(regionToRemove);
        }

        /// <summary>
        /// An invalid region changes nothing and yields an empty list; otherwise the result is the
        /// list of blocks that were actually cut out.
        /// </summary>
        internal IList<CellRegion> RemoveRegionCore(CellRegion regionToRemove)
        {
            if (regionToRemove.IsValid())
            {
                return this.RemoveValidatedRegionCore(regionToRemove);
            }

            return new List<CellRegion>();
        }

        /// <summary>
        /// The event is raised even when nothing intersected; in that case the removed collection
        /// is empty.
        /// </summary>
        internal void RemoveRegionAndNotify(CellRegion regionToRemove)
        {
            IList<CellRegion> removedRegions = this.RemoveRegionCore(regionToRemove);
            this.OnCellsChanged(CellInfoCollectionChangeType.Normal, null, new CellInfoCollection(this.Owner, removedRegions));
        }

        /// <summary>
        /// Throws for a cell the validator rejects, even when the collection is empty.
        /// </summary>
        public bool Contains(GridViewCellInfo cellInfo)
        {
            if (!this.CellValidator.IsPublicCellValid(cellInfo))
            {
                throw new ArgumentException("Cell is not valid", "cellInfo");
            }

            if (this.IsEmpty)
            {
                return false;
            }

            CellLocation cellPoint = this.ConvertToCellLocation(cellInfo);
            return this.Contains(cellPoint);
        }

        /// <summary>
        /// Cache for ConvertToCellLocation: the last item looked up and its row index in
        /// Owner.Items.
        /// </summary>
        object cachedCellInfoItem;
        int cachedCellInfoRowIndex;

        /// <summary>
        /// The row index is cached per item because IndexOf on Items is a linear search. The cache
        /// is compared by reference and is reused only while the row at the cached index still
        /// holds the same item.
        /// </summary>
        internal CellLocation ConvertToCellLocation(GridViewCellInfo cellInfo)
        {
            if (this.cachedCellInfoItem != cellInfo.Item
                || !this.ItemIndexIsInRange(this.cachedCellInfoRowIndex)
                || this.Owner.Items[this.cachedCellInfoRowIndex] != cellInfo.Item)
            {
                this.cachedCellInfoItem = cellInfo.Item;
                this.cachedCellInfoRowIndex = this.Owner.Items.IndexOf(cellInfo.Item);
            }
            // Columns are tracked by DisplayIndex, so the stored regions follow display order
            // rather than the order of Owner.Columns.
            int columnIndex = cellInfo.Column.DisplayIndex;

            return new CellLocation(columnIndex, this.cachedCellInfoRowIndex);
        }

        internal bool Contains(CellLocation cellLocaion)
        {
            foreach (CellRegion region in this.regions)
            {
                if (region.Contains(cellLocaion))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the regions in list order and subtracts each skipped region's Size from the index.
        /// With sizes 4 and 6, asking for 5 tests the first region with 5; if it is rejected, the
        /// second region is tested with 1. Past all regions the result is (-1, -1).
        /// </summary>
        internal CellLocation ConvertIndexToLocation(int cellIndex)
        {
            int count = this.regions.Count;
            int index = cellIndex;
            for (int i = 0; i < count; i++)
            {
                CellRegion currentRegion = this.regions[i];

                if (currentRegion.Contains(index))
                {
                    return currentRegion.ToLocation(index);
                }

                index -= currentRegion.Size;
            }

            return new CellLocation(-1, -1);
        }

        /// <summary>
        /// Returns null when the location does not exist in the owner, so the indexer can yield
        /// null for a cell whose region extends past the current grid.
        /// </summary>
        internal GridViewCellInfo GetCellInfoFromIndex(int index)
        {
            CellLocation location = this.ConvertIndexToLocation(index);

            if (location.ExistsForDataControl(this.Owner))
            {
                return this.CreateCellInfo(location);
            }

            return null;
        }

        public void CopyTo(GridViewCellInfo[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns false without raising an event when the cell is absent; an invalid cell throws.
        /// </summary>
        public bool Remove(GridViewCellInfo cellInfo)
        {
            if (!this.CellValidator.IsPublicCellValid(cellInfo))
            {
                throw new ArgumentException("Cell is not valid", "cellInfo");
            }

            if (!this.IsEmpty && this.Contains(cellInfo))
            {
                this.RemoveValidatedCell(cellInfo);
                return true;
            }

            return false;
        }

        private void RemoveValidatedCell(GridViewCellInfo cellInfo)
        {
            CellLocation cellPoint = this.ConvertToCellLocation(cellInfo);
            CellRegion region = cellPoint.ToRegion();
            this.RemoveRegionAndNotify(region);
        }
   

        /// <summary>
        /// The copy has the same owner and its own list of the same regions; it has no CellsChanged
        /// subscribers and gets a new validator.
        /// </summary>
        internal static CellInfoCollection MakeCopy(CellInfoCollection collectionToCopy)
        {
            if (collectionToCopy == null)
            {
                throw new ArgumentNullException("collectionToCopy");
            }

            return new CellInfoCollection(collectionToCopy.Owner, collectionToCopy.Regions);
        }

        /// <summary>
        /// Takes away from both collections the cells they share, raising CellsChanged on each for
        /// every region removed. For example, A∪B and B∪C become A and C.
        /// </summary>
        internal static void RemoveIntersectingRegions(CellInfoCollection collection1, CellInfoCollection collection2)
        {
            // Snapshot taken first, because collection1 loses the shared cells in the next loop
            // and collection2 must still be trimmed by collection1's original regions.
            CellInfoCollection c1Copy = new CellInfoCollection(collection1.Owner, collection1.Regions);
            int collection2Count = collection2.Regions.Count;
            for (int i = 0; i < collection2Count; i++)
            {
                CellRegion currentRegion = collection2.Regions[i];
                collection1.RemoveRegion(currentRegion);
            }

            int c1copyCount = c1Copy.Regions.Count;

            for (int i = 0; i < c1copyCount; i++)
            {
                CellRegion currentRegion = c1Copy.Regions[i];
                collection2.RemoveRegion(currentRegion);
            }
        }

        /// <summary>
        /// Builds the shared cells of two collections in a new collection, using collection1's
        /// owner; neither input is changed, and no events are raised.
        /// </summary>
        internal static CellInfoCollection GetIntersection(CellInfoCollection collection1, CellInfoCollection collection2)
        {
            CellInfoCollection intersection = new CellInfoCollection(collection1.Owner);
            CellInfoCollection collection2Copy = new CellInfoCollection(collection2.Owner, collection2.Regions);

            foreach (CellRegion region1 in collection1.regions)
            {
                List<CellRegion> regionIntersection = collection2Copy.GetIntersectingRegions(region1);
                // Taking matched pieces out of the copy keeps cells covered by two regions of
                // collection1 from being matched twice.
                collection2Copy.RemoveRegions(regionIntersection);
                intersection.AddRegions(regionIntersection);
            }            

            return intersection;
        }

        /// <summary>
        /// Removes every region of the given collection from this one, raising one CellsChanged
        /// event per region.
        /// </summary>
        internal void RemoveIntersectingRegions(CellInfoCollection collection)
        {
            int newRegionCount = collection.Regions.Count;
            for (int i = 0; i < newRegionCount; i++)
            {
                CellRegion currentRegion = collection.Regions[i];
                this.RemoveRegion(currentRegion);
            }
        }

        /// <summary>
        /// Adds every region of the other collection, raising one event per region, and each event
        /// reports only the cells that were new; null is ignored.
        /// </summary>
        internal void Unite(CellInfoCollection collectionToUnitWith)
        {
            if (collectionToUnitWith == null)
            {
                return;
            }

            int collectionToUnitWithRegionCount = collectionToUnitWith.Regions.Count;
            for (int i = 0; i < collectionToUnitWithRegionCount; i++)
            {
                CellRegion currentRegion = collectionToUnitWith.Regions[i];
                this.AddRegion(currentRegion);
            }
        }

        /// <summary>
        /// Returns the cells of withRespectToCollection that are not in this collection, as a new
        /// collection; neither input is modified.
        /// </summary>
        internal CellInfoCollection GetRelativeComplement(CellInfoCollection withRespectToCollection)
        {
            CellInfoCollection complement = new CellInfoCollection(withRespectToCollection.Owner, withRespectToCollection.Regions);
            complement.RemoveRegions(this.Regions);
            return complement;
        }

        /// <summary>
        /// Returns the overlapping part of the given region with each stored region it intersects;
        /// because stored regions do not overlap, the parts do not overlap either.
        /// </summary>
        internal List<CellRegion> GetIntersectingRegions(CellRegion region)
        {
            List<CellRegion> intersections = new List<CellRegion>();
            foreach (CellRegion currentRegion in this.Regions)
            {
                if (region.Intersects(currentRegion))
                {
                    intersections.Add(region.Intersection(currentRegion));
                }
            }

            return intersections;
        }

        /// <summary>
        /// Items.Count already counts the new item here, so indexes from 0 to Count - 1 are
        /// accepted.
        /// </summary>
        internal void OnItemAdded(int itemIndex)
        {
            if (this.ItemIndexIsInRange(itemIndex))
            {
                this.ShiftRegionsDownOnItemAdded(itemIndex);
            }
        }

        /// <summary>
        /// Accepts indexes from 0 to Items.Count + 1 inclusive. The removed row's cells are cut
        /// first, then every later row moves up one. The event is Critical, and its removed-cells
        /// collection also carries removedItem.
        /// </summary>
        internal void OnItemRemoved(int removedItemIndex, object removedItem)
        {
            if (this.RemovedItemIndexIsInRange(removedItemIndex))
            {
                IList<CellRegion> removedRegions = this.RemoveRegionForItem(removedItemIndex);
                this.ShiftRegionsUpOnItemRemoved(removedItemIndex);
                this.OnCellsChanged(CellInfoCollectionChangeType.Critical, null, new CellInfoCollectionForRemovedItem(this.Owner, removedRegions, removedItem));
            }
        }

        /// <summary>
        /// Only the replaced row's cells are dropped; no other rows move, because the row count is
        /// unchanged.
        /// </summary>
        internal void OnItemReplaced(int replacedItemIndex)
        {
            if (this.ItemIndexIsInRange(replacedItemIndex))
            {
                IList<CellRegion> removedRegions = this.RemoveRegionForItem(replacedItemIndex);
                this.OnCellsChanged(CellInfoCollectionChangeType.Critical, null, new CellInfoCollection(this.Owner, removedRegions));
            }
        }

        /// <summary>
        /// Both indexes must be in range for the current Items. With 10 items and a move from row 2
        /// to row 6, row 2's cells are cut, rows 3 to 9 move up to 2 to 8, rows 6 to 9 move down to
        /// 7 to 10, and the cut cells are placed at row 6. No CellsChanged event is raised.
        /// </summary>
        internal void OnItemMoved(int oldItemIndex, int newItemIndex)
        {
            if (this.ItemIndexIsInRange(oldItemIndex) && this.ItemIndexIsInRange(newItemIndex))
            {
                IList<CellRegion> removedRegions = this.RemoveRegionForItem(oldItemIndex);
                this.ShiftRegionsUpOnItemMoved(oldItemIndex);
                this.ShiftRegionsDownOnItemMoved(newItemIndex);
                this.AddRegionsToNewItemIndex(removedRegions, newItemIndex);
            }
        }

        /// <summary>
        /// The maximums start at 0, so the result always reaches from the smallest Left/Top to at
        /// least column 0 and row 0 at the far edge. With no regions the minimums stay at
        /// int.MaxValue, which is why callers check IsEmpty first.
        /// </summary>
        internal CellRegion GetBoundingRegion()
        {
            int minX = int.MaxValue;
            int minY = int.MaxValue;

            int maxX = 0;
            int maxY = 0;

            int regionsCount = this.Regions.Count;
            for (int i = 0; i < regionsCount; i++)
            {
                CellRegion currentRegion = this.Regions[i];
                if (currentRegion.Left < minX)
                {
                    minX = currentRegion.Left;
                }

                if (currentRegion.Top < minY)
                {
                    minY = currentRegion.Top;
                }

                if (currentRegion.Right > maxX)
                {
                    maxX = currentRegion.Right;
                }

                if (currentRegion.Bottom > maxY)
                {
                    maxY = currentRegion.Bottom;
                }
            }

            return CellRegion.CreateFromPoints(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Builds and tests every cell, calling IndexOf on Items once per cell; returns null when
        /// no cell matches.
        /// </summary>
        internal GridViewCellInfo CellAtLocation(CellLocation location)
        {
            return (from c in this
                    where c.Column.DisplayIndex == location.ColumnIndex && this.Owner.Items.IndexOf(c.Item) == location.RowIndex
                    select c).FirstOrDefault();
        }

        protected virtual GridViewCellInfo CreateCellInfo(GridViewColumn column, object item)
        {
            return new GridViewCellInfo(item, column, this.Owner);
        }

        /// <summary>
        /// Null for an invalid location or a row past the end of Items, so a region that extends
        /// beyond the data yields cells with no item.
        /// </summary>
        protected virtual object GetItemForLocation(CellLocation location)
        {
            bool locationIsNotEmpty = location.IsValid();
            bool cellLocationExistsOnItemsSource = location.RowIndex < this.Owner.Items.Count;
            if (locationIsNotEmpty && cellLocationExistsOnItemsSource)
            {
                return this.Owner.Items[location.RowIndex];
            }

            return null;
        }

        protected virtual GridViewColumn GetColumnForLocation(CellLocation location)
        {
            if (location.IsValid())
            {
                return this.Owner.ColumnFromDisplayIndex(location.ColumnIndex);
            }
            return null;
        }

        /// <summary>
        /// Nothing is raised while there are no subscribers or notifications are suspended.
        /// </summary>
        protected virtual void OnCellsChanged(CellInfoCollectionChangeType changeType, CellInfoCollection addedCells, CellInfoCollection removedCells)
        {
            if (this.cellsChanged != null && this.NotificationsAreEnabled)
            {
                NotifyCellInfoCollectionChangedEventArgs e = new NotifyCellInfoCollectionChangedEventArgs(this.Owner, changeType, addedCells, removedCells);
                this.cellsChanged(this, e);
            }
        }

        /// <summary>
        /// Row-to-item cache for CreateCellInfo(CellLocation); null means nothing is cached, and
        /// ClearCache resets it.
        /// </summary>
        object cachedItem;
        int? cachedRowIndex;

        /// <summary>
        /// The item is fetched only when the row differs from the last one. Enumeration walks a row
        /// from left to right, so a whole row shares one Items lookup. The column is always looked
        /// up again.
        /// </summary>
        private GridViewCellInfo CreateCellInfo(CellLocation location)
        {
            if (this.cachedRowIndex != location.RowIndex || !this.cachedRowIndex.HasValue)
            {
                this.cachedRowIndex = location.RowIndex;
                this.cachedItem = this.GetItemForLocation(location);
            }
            GridViewColumn column = this.GetColumnForLocation(location);
            return this.CreateCellInfo(column, this.cachedItem);
        }

        /// <summary>
        /// An invalid region is ignored and reported as an empty list of added regions.
        /// </summary>
        private IList<CellRegion> AddRegionCore(CellRegion regionToAdd)
        {
            if (regionToAdd.IsValid())
            {
                return this.AddValidatedRegionCore(regionToAdd);
            }

            return new List<CellRegion>(); 
        }

        /// <summary>
        /// Clips the region to the grid, cuts away every part already stored, remembers the
        /// remaining pieces as the real addition, then merges what it can into existing regions and
        /// appends the rest.
        /// </summary>
        private List<CellRegion> AddValidatedRegionCore(CellRegion regionToAdd)
        {
            CellRegion clippedRegion = this.ClipRegionIfBiggerThanGrid(regionToAdd);
            List<CellRegion> newRegions = new List<CellRegion> { clippedRegion };
            // After this call newRegions holds only pieces that no stored region covers, which
            // keeps the no-overlap invariant.
            this.RemoveIntersectingRegions(newRegions);
            // The copy is taken before merging, because TryUniteWithExistingRegions removes merged
            // pieces from newRegions while they still count as added cells.
            List<CellRegion> addedRegions = new List<CellRegion>(newRegions);
            this.TryUniteWithExistingRegions(newRegions);
            this.regions.AddRange(newRegions);
            return addedRegions;
        }

        /// <summary>
        /// For each stored region, every new piece is tested against it with Complement; a piece
        /// that yields parts is swapped for those parts.
        /// </summary>
        private void RemoveIntersectingRegions(List<CellRegion> newRegions)
        {
            for (int i = 0; i < this.regions.Count; i++)
            {
                CellRegion oldRegion = this.regions[i];
                for (int j = 0; j < newRegions.Count; j++)
                {
                    CellRegion newRegion = newRegions[j];
                    IList<CellRegion> complement = newRegion.Complement(oldRegion);
                    if (complement.Count > 0)
                    {
                        // Stepping j back after RemoveAt makes the loop test the piece that slid
                        // into slot j; the appended parts are tested later in the same pass
                        // against the same stored region.
                        newRegions.RemoveAt(j);
                        j--;
                        newRegions.AddRange(complement);
                    }
                }
            }
        }

        /// <summary>
        /// A new piece that CanCombine with a stored region is merged into that region in place and
        /// dropped from newRegions; pieces left over are appended by the caller.
        /// </summary>
        private void TryUniteWithExistingRegions(List<CellRegion> newRegions)
        {
            for (int i = 0; i < this.regions.Count; i++)
            {
                for (int j = 0; j < newRegions.Count; j++)
                {
                    // The stored region is read again on each inner step, so a region that has
                    // just grown can take in further pieces.
                    CellRegion currentOldRegion = this.regions[i];
                    CellRegion currentNewRegion = newRegions[j];
                    if (currentOldRegion.CanCombine(currentNewRegion))
                    {
                        this.regions[i] = currentOldRegion.Combine(currentNewRegion);
                        newRegions.RemoveAt(j);
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// Every stored region that meets the removed area is replaced in place by the parts left
        /// after cutting out the overlap, and the overlap is recorded as removed.
        /// </summary>
        private List<CellRegion> RemoveValidatedRegionCore(CellRegion regionToRemove)
        {
            List<CellRegion> removedRegions = new List<CellRegion>();
            for (int i = 0; i < this.regions.Count; i++)
            {
                CellRegion existingRegion = this.regions[i];
                CellRegion intersection = existingRegion.Intersection(regionToRemove);
                if (!intersection.IsEmpty)
                {
                    IList<CellRegion> regionParts = existingRegion.RemoveIntersectingRegion(intersection);
                    this.regions.RemoveAt(i);
                    this.regions.InsertRange(i, regionParts);
                    // Moves i past the inserted parts, which lie outside the removed area. When a
                    // region is removed entirely (zero parts), i drops by one, so the loop tests
                    // the region that moved into its slot.
                    i += regionParts.Count - 1;
                    removedRegions.Add(intersection);
                }
            }

            return removedRegions;
        }

        #region IEnumerable<GridViewCellInfo> Members

        /// <summary>
        /// The enumerator copies the region list when it is created, so the set of regions it
        /// visits is fixed then; items and columns are still resolved through the live owner as
        /// each cell is built.
        /// </summary>
        public IEnumerator<GridViewCellInfo> GetEnumerator()
        {
            return new CellInfoCollectionEnumerator(this);
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new CellInfoCollectionEnumerator(this);
        }

        #endregion

        #region ShiftingCells

        private bool ItemIndexIsInRange(int itemIndex)
        {
            return itemIndex >= 0 && itemIndex < this.Owner.Items.Count;
        }

        private bool ColumnIndexIsInRange(int columnIndex)
        {
            return columnIndex >= 0 && columnIndex < this.Owner.Columns.Count;
        }

        /// <summary>
        /// Accepts indexes from 0 to Columns.Count inclusive.
        /// </summary>
        private bool RemovedColumnIndexIsInRange(int columnIndex)
        {
            return columnIndex >= 0 && columnIndex < (this.Owner.Columns.Count + 1);
        }

        private bool RemovedItemIndexIsInRange(int itemIndex)
        {
            return itemIndex >= 0 && !(itemIndex > (this.Owner.Items.Count + 1));
        }

        /// <summary>
        /// The new item is already in Items. With 10 items after an insert at row 3, the block
        /// starts at row 3 and is 6 rows tall (10 - 3 - 1), covering old rows 3 to 8, which each
        /// move down one.
        /// </summary>
        private void ShiftRegionsDownOnItemAdded(int itemIndex)
        {
            int fromRowIndex = itemIndex;
            int rowIndex = this.Owner.Items.Count - itemIndex - 1;
            this.ShiftRegionsDown(fromRowIndex, rowIndex);
        }

        private void ShiftRegionsDownOnItemMoved(int itemIndex)
        {
            int fromRowIndex = itemIndex;
            int rowIndex = this.Owner.Items.Count - itemIndex;
            this.ShiftRegionsDown(fromRowIndex, rowIndex);
        }

        /// <summary>
        /// The second argument is used as the height of the block that starts at fromRowIndex. All
        /// its cells are cut out first and then added back shifted, so shifted pieces never meet
        /// unshifted ones; the re-add also clips to the grid and merges.
        /// </summary>
        private void ShiftRegionsDown(int fromRowIndex, int rowIndex)
        {
            int columnIndex = this.Owner.Columns.Count;
            CellRegion itemRegion = new CellRegion(0, fromRowIndex, columnIndex, rowIndex);
            IList<CellRegion> removedRegions = this.RemoveRegionCore(itemRegion);
            foreach (CellRegion regionPart in removedRegions)
            {
                this.AddRegionCore(regionPart.ShiftDown());
            }
        }
        
        /// <summary>
        /// Items.Count no longer counts the removed item. With 9 items left after removing row 3,
        /// the block starts at row 4 and is 6 rows tall (9 - 3), covering old rows 4 to 9.
        /// </summary>
        private void ShiftRegionsUpOnItemRemoved(int removedItemIndex)
        {
            int fromIndex = removedItemIndex + 1;
            int index = this.Owner.Items.Count - removedItemIndex;
            this.ShiftRegionUp(fromIndex, index);
        }
        
        /// <summary>
        /// During a move Items.Count is unchanged, so the block is one row shorter than after a
        /// removal: with 10 items and row 2 moved, rows 3 to 9 (10 - 2 - 1 rows) move up.
        /// </summary>
        private void ShiftRegionsUpOnItemMoved(int removedItemIndex)
        {
            int fromIndex = removedItemIndex + 1;
            int index = this.Owner.Items.Count - removedItemIndex - 1;
            this.ShiftRegionUp(fromIndex, index);
        }

        /// <summary>
        /// Same cut-then-re-add pattern as ShiftRegionsDown, using ShiftUp; the second argument is
        /// the block's height.
        /// </summary>
        private void ShiftRegionUp(int fromIndex, int index)
        {
            int columnIndex = this.Owner.Columns.Count;
            CellRegion removedRegion = new CellRegion(0, fromIndex, columnIndex, index);
            IList<CellRegion> removedRegions = this.RemoveRegionCore(removedRegion);
            foreach (CellRegion regionPart in removedRegions)
            {
                this.AddRegionCore(regionPart.ShiftUp());
            }
        }

        /// <summary>
        /// Covers one full row across all Columns.Count columns.
        /// </summary>
        private IList<CellRegion> RemoveRegionForItem(int itemIndex)
        {
            int columnsCount = this.Owner.Columns.Count;
            CellRegion itemRegion = new CellRegion(0, itemIndex, columnsCount, 1);
            return this.RemoveRegionCore(itemRegion);
        }

        /// <summary>
        /// Covers one full column down all Items.Count rows.
        /// </summary>
        private IList<CellRegion> RemoveRegionForColumn(int columnIndex)
        {
            int itemsCount = this.Owner.Items.Count;
            CellRegion itemRegion = new CellRegion(columnIndex, 0, 1, itemsCount);
            return this.RemoveRegionCore(itemRegion);
        }

        /// <summary>
        /// Clipping happens before overlap trimming, so cells outside the grid are never stored or
        /// reported as added.
        /// </summary>
        private CellRegion ClipRegionIfBiggerThanGrid(CellRegion region)
        {
            return region.ClipHorizontally(this).ClipVertically(this);
        }

        /// <summary>
        /// Mirrors ShiftRegionsDownOnItemAdded for columns: with 8 columns after an insert at 2,
        /// columns 2 to 6 (8 - 2 - 1) move right.
        /// </summary>
        private void ShiftRegionsToTheRightOnColumnAdded(int columnIndex)
        {
            int fromColumnIndex = columnIndex;
            int count = this.Owner.Columns.Count - columnIndex - 1;
            this.ShiftRegionsToTheRight(fromColumnIndex, count);
        }

        private void ShiftRegionsToTheRightOnColumnMoved(int columnIndex)
        {
            int fromColumnIndex = columnIndex;
            int count = this.Owner.Columns.Count - columnIndex;
            this.ShiftRegionsToTheRight(fromColumnIndex, count);
        }

        private void ShiftRegionsToTheLeftOnColumnMoved(int columnIndex)
        {
            int fromColumnIndex = columnIndex + 1;
            int count = this.Owner.Columns.Count - columnIndex - 1;
            this.ShiftRegionsToTheLeft(fromColumnIndex, count);
        }

        /// <summary>
        /// Columns.Count already excludes the removed column: with 7 left after removing 2, the
        /// block starts at column 3 and is 5 wide (7 - 2).
        /// </summary>
        private void ShiftRegionsToTheLeftOnColumnRemoved(int columnIndex)
        {
            int fromColumnIndex = columnIndex + 1;
            int count = this.Owner.Columns.Count - columnIndex;
            this.ShiftRegionsToTheLeft(fromColumnIndex, count);
        }

        /// <summary>
        /// The second argument is used as the block's width; cells are cut from all rows, then
        /// re-added shifted left.
        /// </summary>
        private void ShiftRegionsToTheLeft(int fromColumnIndex, int columnIndex)
        {
            int itemsCount = this.Owner.Items.Count;
            CellRegion removedRegion = new CellRegion(fromColumnIndex, 0, columnIndex, itemsCount);
            IList<CellRegion> removedRegions = this.RemoveRegionCore(removedRegion);
            foreach (CellRegion regionPart in removedRegions)
            {
                this.AddRegionCore(regionPart.ShiftLeft());
            }
        }

        private void ShiftRegionsToTheRight(int fromColumnIndex, int columnIndex)
        {
            int itemsCount = this.Owner.Items.Count;
            CellRegion itemRegion = new CellRegion(fromColumnIndex, 0, columnIndex, itemsCount);
            IList<CellRegion> removedRegions = this.RemoveRegionCore(itemRegion);
            foreach (CellRegion regionPart in removedRegions)
            {
                this.AddRegionCore(regionPart.ShiftRight());
            }
        }

        /// <summary>
        /// Only cells to the right of the insert move; nothing is removed and no event is raised.
        /// </summary>
        internal void OnColumnAdded(int columnIndex)
        {
            if (this.ColumnIndexIsInRange(columnIndex))
            {
                this.ShiftRegionsToTheRightOnColumnAdded(columnIndex);

            }
        }

        /// <summary>
        /// Cuts the removed column's cells, pulls the columns after it left, then reports a
        /// Critical change whose removed collection also carries removedColumn.
        /// </summary>
        internal void OnColumnRemoved(int columnIndex, GridViewColumn removedColumn)
        {
            if (this.RemovedColumnIndexIsInRange(columnIndex))
            {
                IList<CellRegion> removedRegions = this.RemoveRegionForColumn(columnIndex);
                this.ShiftRegionsToTheLeftOnColumnRemoved(columnIndex);
                this.OnCellsChanged(CellInfoCollectionChangeType.Critical, null, new CellInfoCollectionForRemovedColumn(this.Owner, removedRegions, removedColumn));
            }
        }

        internal void OnColumnReplaced(int columnIndex, GridViewColumn removedColumn)
        {
            if (this.ColumnIndexIsInRange(columnIndex))
            {
                IList<CellRegion> removedRegions = this.RemoveRegionForColumn(columnIndex);
                this.OnCellsChanged(CellInfoCollectionChangeType.Critical, null, new CellInfoCollectionForRemovedColumn(this.Owner, removedRegions, removedColumn));
            }
        }

        /// <summary>
        /// Same sequence as OnItemMoved, applied to columns, and it also raises no event.
        /// </summary>
        internal void OnColumnMoved(int oldColumnIndex, int newColumnIndex)
        {
            if (this.ColumnIndexIsInRange(oldColumnIndex) && this.ColumnIndexIsInRange(newColumnIndex))
            {
                IList<CellRegion> removedRegions = this.RemoveRegionForColumn(oldColumnIndex);
                this.ShiftRegionsToTheLeftOnColumnMoved(oldColumnIndex);
                this.ShiftRegionsToTheRightOnColumnMoved(newColumnIndex);
                this.AddRegionsToNewColumnIndex(removedRegions, newColumnIndex);
            }
        }

        #endregion

        #region CellRegionEnumerator

        /// <summary>
        /// Walks one region row by row, left to right, treating Right and Bottom as the last column
        /// and row visited. For Left 1, Top 2, Right 2, Bottom 3 it yields (1,2), (2,2), (1,3),
        /// (2,3).
        /// </summary>
        internal class CellRegionEnumerator
        {
            private CellInfoCollection parentCollection;
            private CellRegion region;

            public CellRegionEnumerator(CellInfoCollection parentCollection, CellRegion region)
            {
                this.InitializeEnumerator(parentCollection, region);
            }
            
            public int RowIndex { get; private set; }

            public int ColumnIndex { get; private set; }

            public GridViewCellInfo Current { get; private set; }

            /// <summary>
            /// False once the position is on the region's last cell; the starting position (-1, -1)
            /// counts as able to move.
            /// </summary>
            public bool CanMoveToNext
            {
                get
                {
                    return this.ColumnIndex != this.region.Right || this.RowIndex != this.region.Bottom;
                }
            }

            public bool MoveNext()
            {
                if (this.CanMoveToNext)
                {
                    this.MoveToNextCell();
                    this.Current = this.GetCurrentCell();
                    return true;
                }

                this.Current = null;
                return false;
            }

            private GridViewCellInfo GetCurrentCell()
            {
                return this.parentCollection.CreateCellInfo(new CellLocation(this.ColumnIndex, this.RowIndex));
            }

            /// <summary>
            /// The first call jumps from (-1, -1) to the top-left cell; after that it moves right,
            /// and wraps to Left on the next row once Right is reached.
            /// </summary>
            private void MoveToNextCell()
            {
                if (this.ColumnIndex == -1 && this.RowIndex == -1)
                {
                    this.MoveToFirstCell();
                    return;
                }

                bool canMoveRight = this.ColumnIndex < this.region.Right;
                bool canMoveDown = this.RowIndex < this.region.Bottom;

                if (canMoveRight)
                {
                    this.ColumnIndex = this.ColumnIndex + 1;
                }
                else if (canMoveDown)
                {
                    this.ColumnIndex = this.region.Left;
                    this.RowIndex = this.RowIndex + 1;
                }
                else
                {
                    // Places the position past the region's last column and row.
                    this.ColumnIndex = this.region.Right + 1;
                    this.RowIndex = this.region.Bottom + 1;
                }
            }

            private void MoveToFirstCell()
            {
                this.ColumnIndex = this.region.Left;
                this.RowIndex = this.region.Top;
            }

            private void InitializeEnumerator(CellInfoCollection coll, CellRegion reg)
            {
                if (coll == null)
                {
                    throw new ArgumentNullException("parentCollection");
                }

                this.parentCollection = coll;
                this.region = reg;
                this.ColumnIndex = -1;
                this.RowIndex = -1;
            }
        }

        #endregion

        #region CellInfoCollectionEnumerator

        /// <summary>
        /// Chains one CellRegionEnumerator per region. When the current one reaches its last cell,
        /// MoveNext starts the next region, so no cell is skipped between regions.
        /// </summary>
        internal class CellInfoCollectionEnumerator : IEnumerator<GridViewCellInfo>
        {
            private List<CellRegion> regions;
            private int regionIndex;
            private CellRegionEnumerator currentRegionEnumerator;
            private CellInfoCollection cellCollection;

            public CellInfoCollectionEnumerator(CellInfoCollection collection)
            {
                if (collection == null)
                {
                    throw new ArgumentNullException("collection");
                }

                // Copy of the region list made at construction; changes to the collection
                // afterwards do not change which regions are visited.
                regions = new List<CellRegion>(collection.regions);
                this.cellCollection = collection;
                this.InitializeCurrentRegionEnumerator();
            }

            public GridViewCellInfo Current
            {
                get
                {
                    if (this.currentRegionEnumerator != null)
                    {
                        return this.currentRegionEnumerator.Current;
                    }

                    return null;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            public void Dispose()
            {
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// When the last region is used up, TryCreateNextRegionenumerator keeps the finished
            /// enumerator, and its MoveNext returns false and sets Current to null.
            /// </summary>
            public bool MoveNext()
            {
                if (!this.currentRegionEnumerator.CanMoveToNext)
                {
                    this.TryCreateNextRegionenumerator();
                }

                return this.currentRegionEnumerator.MoveNext();
            }

            public void Reset()
            {
                this.regionIndex = 0;
                this.InitializeCurrentRegionEnumerator();
            }

            /// <summary>
            /// With no regions, an enumerator over CellRegion.Empty is created, so MoveNext always
            /// has a region enumerator to call.
            /// </summary>
            private void InitializeCurrentRegionEnumerator()
            {
                if (this.regions.Count > 0)
                {
                    this.currentRegionEnumerator = new CellRegionEnumerator(this.cellCollection, this.regions[this.regionIndex]);
                }
                else
                {
                    this.currentRegionEnumerator = new CellRegionEnumerator(this.cellCollection, CellRegion.Empty);
                }
            }

            /// <summary>
            /// Moves on only while there is a later region; otherwise the current enumerator stays
            /// in place.
            /// </summary>
            private void TryCreateNextRegionenumerator()
            {
                if (this.regionIndex < this.regions.Count - 1)
                {
                    this.regionIndex++;
                    this.currentRegionEnumerator = new CellRegionEnumerator(this.cellCollection, this.regions[this.regionIndex]);
                }
             }
        }
        #endregion
    }
}
