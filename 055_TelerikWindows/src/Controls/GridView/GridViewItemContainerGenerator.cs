/*
 * Maps a grid's item list to row and group-row containers and creates those containers on demand
 * for a virtualizing panel. The map is a circular doubly linked list of blocks behind a head
 * block: unrealized blocks only count items, while realized blocks pair up to 16 items with their
 * containers. A nested generator walks the list from a GeneratorPosition and realizes items as it
 * goes. It follows block splits and merges through the private MapChanged event, so callers call
 * StartAt, then GenerateNext, then dispose the result, with one generation at a time. Collection
 * changes arrive as weak events, update the map and are re-raised as ItemsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Generates the <see cref="GridViewRow"/> and <see cref="GridViewGroupRow"/> containers for the items of a grid.
    /// Internally it keeps a linked list of item blocks that maps items to their containers.
    /// </summary>
    public sealed class GridViewItemContainerGenerator : IRecyclingItemContainerGenerator, IItemContainerGenerator, IContainerGeneratorInternal, IContainerGenerator, IDisposable, IWeakEventListener
    {
        /// <summary>
        /// Attached property holding the data item on each container; LinkContainerToItem sets it
        /// and UnlinkContainerFromItem clears it, while PrepareItemContainer, ItemFromContainer and
        /// the group-row check in OnItemRemoved read it back as a local value.
        /// </summary>
        internal static readonly DependencyProperty ItemForItemContainerProperty = DependencyProperty.RegisterAttached("ItemForItemContainer", typeof(object), typeof(GridViewItemContainerGenerator), new PropertyMetadata(null));

        #region Nested Types

        /// <summary>
        /// Signature of map change notices. With a block, count items moved from block at offset to
        /// newBlock at newOffset, and deltaCount is how many more items precede newBlock than
        /// preceded block. With a null block and an offset of zero or more, one item was inserted
        /// (count 1) or removed (count -1) at item index offset. With offset -1 the map was
        /// rebuilt, and newBlock is its first unrealized block.
        /// </summary>
        private delegate void MapChangedHandler( // inform ourselves of changes to table
                                ItemBlock block,
                                int offset, int count,
                                ItemBlock newBlock, int newOffset,
                                int deltaCount
        );

        /// <summary>
        /// One slot of a realized block: a data item and the container generated for it.
        /// </summary>
        private struct BlockEntry
        {
            public object Item { get; set; }
            public DependencyObject Container { get; set; }
        }

        /// <summary>
        /// Cursor into the map: Block and the Offset inside it, Count as the number of items in all
        /// blocks before Block, and ItemIndex as the absolute item index, so ItemIndex equals Count
        /// plus Offset while the cursor sits on an item.
        /// </summary>
        private struct GeneratorState
        {
            public ItemBlock Block { get; set; }
            public int Offset { get; set; }
            public int Count { get; set; }
            public int ItemIndex { get; set; }
        }

        /// <summary>
        /// Cursor returned by StartAt. It keeps its GeneratorState pointing at the same logical
        /// item while realizing splits blocks and while collection changes edit the map, and it
        /// keeps the owner's status at generating until it is disposed.
        /// </summary>
        private class Generator : IDisposable
        {
            private GridViewItemContainerGenerator factory; // null means factory has been disposed of
            private readonly GeneratorDirection direction; // which way through the list to proceed
            private bool done; // we have exhausted the list
            /// <summary>
            /// Where the next GenerateNext call starts; both GenerateNext and OnMapChanged update
            /// it.
            /// </summary>
            private GeneratorState cachedState;

            internal Generator(
                GridViewItemContainerGenerator factory,
                GeneratorPosition position,
                GeneratorDirection direction,
                bool allowStartAtRealizedItem)
            {
                this.factory = factory;
                this.direction = direction;

                // From here on, every MoveItems call, insert, removal or map rebuild also adjusts
                // cachedState; Dispose unsubscribes.
                factory.MapChanged += this.OnMapChanged;

                // Positions the cursor on the first item to produce; with an empty list, done is
                // set at once so GenerateNext returns null.
                factory.MoveToPosition(position, direction, allowStartAtRealizedItem, ref this.cachedState);
                this.done = factory.Items.Count == 0;

                factory.SetStatus(GeneratorStatus.GeneratingContainers);
            }

            /// <summary>
            /// Returns the next container in the chosen direction: a new or recycled one for an
            /// unrealized item, the stored one for a realized item, and null once the walk is over.
            /// With stopAtRealized, reaching an already realized item also ends the walk.
            /// isNewlyRealized is true only when the host built a fresh container; a container
            /// taken from a recycle queue comes back false.
            /// </summary>
            public DependencyObject GenerateNext(bool stopAtRealized, out bool isNewlyRealized)
            {
                DependencyObject container = null;
                isNewlyRealized = false;

                while (container == null)
                {
                    // copy members to locals
                    UnrealizedItemBlock uib = this.cachedState.Block as UnrealizedItemBlock;
                    IList items = this.factory.Items;
                    int index = this.cachedState.ItemIndex;

                    // Reaching the head block means the walk has gone past the last item, or
                    // before the first.
                    if (this.cachedState.Block == this.factory.itemMap)
                    {
                        this.done = true;
                    }
                    if (uib == null)
                    {
                        if (stopAtRealized)
                        {
                            this.done = true;
                        }
                    }
                    // An index outside the current list ends the walk too.
                    if (index < 0 || index >= items.Count)
                    {
                        this.done = true;
                    }

                    if (this.done)
                    {
                        isNewlyRealized = false;
                        return null;
                    }

                    // get the data item
                    object item = items[index];

                    // get a container
                    if (uib != null)
                    {
                        // An unrealized item gets a group row only if it is a group and this level
                        // is grouping; every other item, including data items inside a group's
                        // list, gets an item container.
                        isNewlyRealized = true;
                        IGroup group = item as IGroup;
                        if (group == null || !this.factory.IsGrouping)
                        {
                            container = this.factory.ContainerForItem(item, ref isNewlyRealized);
                        }
                        else
                        {
                            container = this.factory.ContainerForGroup(group, ref isNewlyRealized);
                        }
                        // A null container leaves the item unrealized, and the loop still advances
                        // and tries the next item. Realize moves the item into a realized block,
                        // and the MapChanged notice this causes repoints cachedState at that
                        // block.
                        if (container != null)
                        {
                            this.factory.Realize(uib, this.cachedState.Offset, item, container);
                        }
                    }
                    else
                    {
                        // Already realized: return the stored container without touching the map.
                        isNewlyRealized = false;
                        RealizedItemBlock rib = (RealizedItemBlock)this.cachedState.Block;
                        container = rib.ContainerAt(this.cachedState.Offset);
                    }

                    // update the state to point to the next item in our list
                    this.cachedState.ItemIndex = index;
                    // The step passes true, so it moves even out of a realized block; cachedState
                    // now names the item after the one just returned.
                    if (this.direction == GeneratorDirection.Forward)
                    {
                        cachedState.Block.MoveForward(ref this.cachedState, true);
                    }
                    else
                    {
                        cachedState.Block.MoveBackward(ref this.cachedState, true);
                    }
                }

                return container;
            }

            // Dispose the generator
            void IDisposable.Dispose()
            {
                // Disposal runs once, since factory is null afterwards. Clearing the owner's
                // generator field lets StartAt run again, and the owner's status becomes
                // ContainersGenerated.
                if (this.factory != null)
                {
                    this.factory.MapChanged -= this.OnMapChanged;
                    this.done = true;
                    this.factory.generator = null;
                    this.factory.SetStatus(GeneratorStatus.ContainersGenerated);
                    this.factory = null;
                }
            }

            // The map has changed; fix up my enumeration state
            private void OnMapChanged(
                            ItemBlock block,
                            int offset, int count,
                            ItemBlock newBlock, int newOffset,
                            int deltaCount)
            {
                // A block move matters only if the moved range holds the cursor. Example:
                // realizing offset 4 of a 10-item unrealized block with 20 items before it moves
                // that item to a new realized block with deltaCount 4; a cursor at offset 4 with
                // Count 20 becomes offset 0 of the new block with Count 24.
                if (block != null)
                {
                    // standard update - the block has been split and blocks removed
                    if (block == this.cachedState.Block && offset <= this.cachedState.Offset && this.cachedState.Offset < offset + count)
                    {
                        this.cachedState.Block = newBlock;
                        this.cachedState.Offset += newOffset - offset;
                        this.cachedState.Count += deltaCount;
                    }
                }
                else if (offset >= 0)
                {
                    // the data has been inserted without realizations - update the container index only
                    if (offset < this.cachedState.Count)
                    {
                        // The item was inserted or removed before the cursor's block, so both the
                        // items-before count and the absolute index shift.
                        this.cachedState.Count += count;
                        this.cachedState.ItemIndex += count;
                    }
                    else if (offset < this.cachedState.Count + this.cachedState.Offset)
                    {
                        // The change lies inside the cursor's block, before the cursor, so the
                        // cursor moves along within the block.
                        this.cachedState.Offset += count;
                        this.cachedState.ItemIndex += count;
                    }
                    else if (offset == this.cachedState.Count + this.cachedState.Offset && count > 0)
                    {
                        // An insert exactly at the cursor pushes the item it pointed at one place
                        // on, and the cursor follows that item; a removal there leaves the cursor
                        // as it is.
                        this.cachedState.Offset += count;
                        this.cachedState.ItemIndex += count;
                    }
                }
                else
                {
                    // the map has been re-created as the result of a ClearAll.
                    this.cachedState.Block = newBlock;
                    // The rebuilt map has one unrealized block, so the Count items that were
                    // before the old block fold into the offset. Example: Count 20 and Offset 3
                    // become Offset 23 and Count 0.
                    this.cachedState.Offset += this.cachedState.Count;
                    this.cachedState.Count = 0;
                }
            }
        }

        /// <summary>
        /// A block of items in our item to container map. Has all the necessary
        /// functionality to traverse the blocks in a doubly linked list.
        /// </summary>
        private class ItemBlock
        {
            /// <summary>
            /// Capacity of a realized block's entry array; Realize starts a new realized block once
            /// a neighbour holds this many.
            /// </summary>
            public const int BlockSize = 16;

            /// <summary>
            /// Number of items the block covers; the head block keeps 0.
            /// </summary>
            public int ItemCount
            {
                get;
                set;
            }
            public ItemBlock Prev { get; set; } // double linked list
            public ItemBlock Next { get; set; }

            /// <summary>
            /// Base value, used by the head block, so walks that subtract ContainerCount until the
            /// remainder fits stop at the head at the latest. Unrealized blocks report 0 and
            /// realized blocks their ItemCount.
            /// </summary>
            public virtual int ContainerCount => int.MaxValue;

            public virtual DependencyObject ContainerAt(int index) => null;
            public virtual object ItemAt(int index) => null;

            /// <summary>
            /// Links this block into the circular list right after prev; both neighbours must
            /// already be linked, as the head is to itself in an empty map.
            /// </summary>
            public void InsertAfter(ItemBlock prev)
            {
                this.Next = prev.Next;
                this.Prev = prev;
                this.Prev.Next = this;
                this.Next.Prev = this;
            }
            public void InsertBefore(ItemBlock next)
            {
                this.InsertAfter(next.Prev);
            }
            /// <summary>
            /// Unlinks the block; the block's own Prev and Next are left as they were.
            /// </summary>
            public void Remove()
            {
                this.Prev.Next = this.Next;
                this.Next.Prev = this.Prev;
            }
            /// <summary>
            /// Steps the cursor one item forward unless the block refuses. On passing the block's
            /// last item it moves to offset 0 of the next block and adds this block's items to
            /// Count. From the head, whose ItemCount is 0, one step lands on the first item.
            /// </summary>
            public void MoveForward(ref GeneratorState state, bool allowMovePastRealizedItem)
            {
                if (this.IsMoveAllowed(allowMovePastRealizedItem))
                {
                    state.ItemIndex++;
                    if (++state.Offset >= this.ItemCount)
                    {
                        state.Block = this.Next;
                        state.Offset = 0;
                        state.Count += this.ItemCount;
                    }
                }
            }
            /// <summary>
            /// Mirror of MoveForward: stepping before offset 0 moves to the last item of the
            /// previous block and subtracts that block's items from Count.
            /// </summary>
            public void MoveBackward(ref GeneratorState state, bool allowMovePastRealizedItem)
            {
                if (this.IsMoveAllowed(allowMovePastRealizedItem))
                {
                    if (--state.Offset < 0)
                    {
                        state.Block = this.Prev;
                        state.Offset = state.Block.ItemCount - 1;
                        state.Count -= state.Block.ItemCount;
                    }
                    state.ItemIndex--;
                }
            }
            /// <summary>
            /// Realized blocks and the head block move only when the caller allows passing realized
            /// items; UnrealizedItemBlock always allows it.
            /// </summary>
            protected virtual bool IsMoveAllowed(bool allowMovePastRealizedItem)
            {
                return allowMovePastRealizedItem;
            }
        }

        /// <summary>
        /// A block of unrealized items in our item to container map
        /// </summary>
        private class UnrealizedItemBlock : ItemBlock
        {
            public override int ContainerCount => 0;

            protected override bool IsMoveAllowed(bool allowMovePastRealizedItem)
            {
                return true;
            }
        }

        /// <summary>
        /// A block of realized items in our item to container map
        /// </summary>
        private class RealizedItemBlock : ItemBlock
        {
            /// <summary>
            /// Fixed array of BlockSize slots; only the first ItemCount are in use.
            /// </summary>
            private readonly BlockEntry[] entry = new BlockEntry[BlockSize];

            public override int ContainerCount => this.ItemCount;

            public override DependencyObject ContainerAt(int index)
            {
                return this.entry[index].Container;
            }

            public override object ItemAt(int index)
            {
                return this.entry[index].Item;
            }

            /// <summary>
            /// Moves count entries from src at offset to this block at newOffset, then passes the
            /// vacated source slots to ClearEntries. Within one block the copy direction avoids
            /// overwriting, and only the gap left behind is cleared. Example: offset 2, count 3,
            /// newOffset 4 copies slots 2..4 to 4..6 from the end and clears 2..3; offset 4, count
            /// 3, newOffset 1 copies forward into 1..3 and clears 4..6.
            /// </summary>
            public void CopyEntries(RealizedItemBlock src, int offset, int count, int newOffset)
            {
                if (offset < newOffset)
                {
                    for (int i = count - 1; i >= 0; --i)
                    {
                        this.entry[newOffset + i] = src.entry[offset + i];
                    }
                    if (src != this)
                    {
                        src.ClearEntries(offset, count);
                    }
                    else
                    {
                        src.ClearEntries(offset, newOffset - offset);
                    }
                }
                else
                {
                    for (int i = 0; i < count; ++i)
                    {
                        this.entry[newOffset + i] = src.entry[offset + i];
                    }
                    if (src != this)
                    {
                        src.ClearEntries(offset, count);
                    }
                    else
                    {
                        src.ClearEntries(newOffset + count, offset - newOffset);
                    }
                }
            }
            public void ClearEntries(int offset, int count)
            {
                if (offset > 0)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        this.entry[offset + i].Item = null;
                        this.entry[offset + i].Container = null;
                    }
                }
            }
            /// <summary>
            /// Stores the pair at a slot; used when a container is first placed and when a replace
            /// keeps the container but swaps its item.
            /// </summary>
            public void RealizeItem(int index, object item, DependencyObject container)
            {
                this.entry[index].Item = item;
                this.entry[index].Container = container;
            }
            /// <summary>
            /// Returns the first slot whose item equals the argument by object.Equals, or -1.
            /// </summary>
            public int OffsetOfItem(object item)
            {
                for (int i = 0; i < this.ItemCount; ++i)
                {
                    if (object.Equals(this.entry[i].Item, item))
                        return i;
                }
                return -1;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Backing delegate for ItemsChanged, raised after the map has been updated for a
        /// collection change, a removed empty subgroup or a Refresh.
        /// </summary>
        private ItemsChangedEventHandler itemsChanged;
        private EventHandler statusChanged;
        private EventHandler panelChanged;
        /// <summary>
        /// StartAt sets it, and the generator's Dispose clears it.
        /// </summary>
        private Generator generator; // non-null if we're currently generating containers
        /// <summary>
        /// Head block of the circular list. It is null while the map is taken offline, and then
        /// DoLinearSearch finds nothing and ContainerFromIndex returns null.
        /// </summary>
        private ItemBlock itemMap; // logical representation of active part of table
        private int itemsGenerated = 0;
        /// <summary>
        /// Item index of the last hit in DoLinearSearch; the next search starts there.
        /// </summary>
        private int startIndexForUIFromItem = 0;

        private IList items;
        /// <summary>
        /// Alternation count last applied by UpdateMyAlternationCount; while it is above 0, adds
        /// and removes rebuild the whole map.
        /// </summary>
        private int alternationCount = 0;

        /// <summary>
        /// Type of the first container put in each recycle queue by a recycling Remove; a later
        /// container of another type makes Remove throw.
        /// </summary>
        private Type containerType
          , groupContainerType;

        /// <summary>
        /// Containers waiting for reuse, one queue for rows and one for group rows;
        /// ContainerForItem and ContainerForGroup dequeue from them before asking the host for a
        /// new container.
        /// </summary>
        private Queue<DependencyObject> recyclableContainers = new Queue<DependencyObject>()
            , recyclableGroupContainers = new Queue<DependencyObject>();

        /// <summary>
        /// Backing delegate for the private MapChanged event; the active generator is its
        /// subscriber.
        /// </summary>
        private MapChangedHandler mapChanged;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GridViewItemContainerGenerator class.
        /// </summary>
        internal GridViewItemContainerGenerator(IGeneratorHost host) : this(null, host, host as DependencyObject, 0)
        {
            // Make sure that the IWeakEventListeners have been removed/added.
            // This will work if there are no listeners, or if there are duplicates.
            CollectionChangedEventManager.RemoveListener(host.View, this);
            CollectionChangedEventManager.AddListener(host.View, this);
        }

        /// <summary>
        /// Child generator for a group row: it shares the parent's host, uses the group row as its
        /// peer and sits one level deeper, so PrepareGrouping takes the group's items instead of
        /// the view.
        /// </summary>
        internal GridViewItemContainerGenerator(GridViewItemContainerGenerator parentGenerator, GridViewGroupRow groupItem)
            : this(parentGenerator, parentGenerator.Host, groupItem, parentGenerator.Level + 1)
        {
        }

        /// <summary>
        /// The identity properties are set first because Refresh, through PrepareGrouping, reads
        /// Level, Host and Peer to choose Items before it builds the initial map.
        /// </summary>
        private GridViewItemContainerGenerator(
            GridViewItemContainerGenerator parentGenerator,
            IGeneratorHost host,
            DependencyObject peer,
            int level)
        {
            this.ParentGenerator = parentGenerator;
            this.Host = host;
            this.Peer = peer;
            this.Level = level;

            this.Refresh();
        }

        #endregion // Constructors

        #region Public API

        /// <summary>
        /// Fires when the contents of the generator's item list changes.
        /// </summary>
        public event ItemsChangedEventHandler ItemsChanged
        {
            // Lock-free add: combine against a snapshot and retry if another thread changed the
            // field between the read and CompareExchange. The remove accessor and the other events
            // below follow the same pattern.
            add
            {
                ItemsChangedEventHandler events = this.itemsChanged;
                ItemsChangedEventHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    ItemsChangedEventHandler newEvents = (ItemsChangedEventHandler)System.Delegate.Combine(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref itemsChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
            remove
            {
                ItemsChangedEventHandler events = this.itemsChanged;
                ItemsChangedEventHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    ItemsChangedEventHandler newEvents = (ItemsChangedEventHandler)System.Delegate.Remove(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref this.itemsChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
        }

        /// <summary>
        /// Fires when the status of the generator changes.
        /// </summary>
        public event EventHandler StatusChanged
        {
            add
            {
                EventHandler events = this.statusChanged;
                EventHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    EventHandler newEvents = (EventHandler)System.Delegate.Combine(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref statusChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
            remove
            {
                EventHandler events = this.statusChanged;
                EventHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    EventHandler newEvents = (EventHandler)System.Delegate.Remove(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref this.statusChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
        }

        /// <summary>
        /// Release resources.
        /// </summary>
        public void Dispose()
        {
            // Stops listening to the view and ends any generation still in progress.
            if (this.Host != null && this.Host.View != null)
            {
                CollectionChangedEventManager.RemoveListener(this.Host.View, this);
            }
            if (this.generator != null)
            {
                ((IDisposable)this.generator).Dispose();
                this.generator = null;
            }
        }

        /// <summary>
        /// Only a VirtualizingPanel supplies a generator here; any other panel gives null.
        /// </summary>
        ItemContainerGenerator IItemContainerGenerator.GetItemContainerGeneratorForPanel(Panel panel)
        {
            VirtualizingPanel vp = panel as VirtualizingPanel;
            if (vp == null)
            {
                return null;
            }
            return vp.ItemContainerGenerator as ItemContainerGenerator;
        }

        /// <summary>
        /// This overload never lets generation start on an already realized item.
        /// </summary>
        IDisposable IItemContainerGenerator.StartAt(GeneratorPosition position, GeneratorDirection direction)
        {
            return ((IItemContainerGenerator)this).StartAt(position, direction, false);
        }

        IDisposable IItemContainerGenerator.StartAt(GeneratorPosition position, GeneratorDirection direction, bool allowStartAtRealizedItem)
        {
            // One generation at a time: a second StartAt before the first cursor is disposed
            // throws.
            if (this.generator != null)
            {
                throw new InvalidOperationException(Telerik.Windows.Controls.GridView.SR.GetString("GenerationInProgress"));
            }

            this.generator = new Generator(this, position, direction, allowStartAtRealizedItem);
            return generator;
        }

        /// <summary>
        /// Stops at the first item that is already realized and returns null there.
        /// </summary>
        DependencyObject IItemContainerGenerator.GenerateNext()
        {
            if (generator == null)
            {
                throw new System.InvalidOperationException(Telerik.Windows.Controls.GridView.SR.GetString("GenerationNotInProgress"));
            }
            bool isNewlyRealized;
            return generator.GenerateNext(true, out isNewlyRealized);
        }

        /// <summary>
        /// Walks across realized items too, and isNewlyRealized tells which containers are new.
        /// </summary>
        DependencyObject IItemContainerGenerator.GenerateNext(out bool isNewlyRealized)
        {
            if (generator == null)
            {
                throw new InvalidOperationException(SR.GetString("GenerationNotInProgress"));
            }
            return generator.GenerateNext(false, out isNewlyRealized);
        }

        /// <summary>
        /// Reads the item stored by LinkContainerToItem, so the container must have been produced
        /// by this generator; an unlinked container yields UnsetValue.
        /// </summary>
        void IItemContainerGenerator.PrepareItemContainer(DependencyObject container)
        {
            // the container already knows its item
            var item = container.ReadLocalValue(ItemForItemContainerProperty);
            Host.PrepareItemContainer(container, item);
        }

        void IItemContainerGenerator.Remove(GeneratorPosition position, int count)
        {
            Remove(position, count, false);
        }

        /// <summary>
        /// Drops count realized containers starting at position and turns their items back into
        /// unrealized ones. The range is found by counting containers, so position.Offset must be 0
        /// and the whole range must be realized. With isRecycling, each container is queued for
        /// reuse. Example: with [R:5][U:10], removing 2 at (3,0) moves items 3 and 4 to the front
        /// of the unrealized block, leaving [R:3][U:12].
        /// </summary>
        private void Remove(GeneratorPosition position, int count, bool isRecycling)
        {
            // Nothing to do while the map is offline.
            if (itemMap == null)
            {
                return;
            }

            if (position.Offset != 0)
            {
                throw new ArgumentException(Telerik.Windows.Controls.GridView.SR.GetString("RemoveRequiresOffsetZero, position.Index, position.Offset"), "position");
            }

            if (count <= 0)
            {
                throw new ArgumentException(Telerik.Windows.Controls.GridView.SR.GetString("RemoveRequiresPositiveCount, count"), "count");
            }

            int index = position.Index;

            // find the block containing the start of the range
            int blockOffset = index;  // index of start of block
            // Unrealized blocks contribute no containers, so the walk passes over them;
            // blockOffset ends as the slot inside the first realized block.
            ItemBlock startBlock = this.itemMap.Next;
            while (startBlock != itemMap)
            {
                if (blockOffset < startBlock.ContainerCount)
                {
                    break;
                }
                blockOffset -= startBlock.ContainerCount;
                startBlock = startBlock.Next;
            }
            RealizedItemBlock startRib = startBlock as RealizedItemBlock;

            // find the block containing the end of the range
            int end = blockOffset + count - 1;
            // From the start block, count on to the last container of the range; an unrealized
            // block on the way means the range is not fully realized, and that throws.
            while (startBlock != itemMap)
            {
                bool isRealized = startBlock is RealizedItemBlock;
                if (!isRealized)
                {
                    throw new System.InvalidOperationException(Telerik.Windows.Controls.GridView.SR.GetString("CannotRemoveUnrealizedItems, index, count"));
                }
                if (end < startBlock.ContainerCount)
                {
                    break;
                }
                end -= startBlock.ContainerCount;
                startBlock = startBlock.Next;
            }
            RealizedItemBlock endRib = startBlock as RealizedItemBlock;

            // remove items in startRib..endRib
            RealizedItemBlock curr = startRib;
            // A range that reaches past the last realized block stops here before any container is
            // released.
            if (curr == null || endRib == null)
            {
                return;
            }

            // Releases each container in the range, moving to the next realized block when one is
            // used up; the range may span several realized blocks but, as checked above, no
            // unrealized one.
            for (int i = blockOffset; curr != endRib || i <= end; )
            {
                DependencyObject container = curr.ContainerAt(i);
                object item = curr.ItemAt(i);
                var isItemGroup = item is IGroup;

                UnlinkContainerFromItem(container, item, isRecycling);

                // A recycle queue accepts only the type of its first container.
                if (isRecycling)
                {
                    if (isItemGroup)
                    {
                        if (groupContainerType == null)
                        {
                            groupContainerType = container.GetType();
                        }
                        else if (groupContainerType != container.GetType())
                        {
                            throw new InvalidOperationException(SR.GetString("CannotRecyleHeterogeneousTypes"));
                        }
                        recyclableGroupContainers.Enqueue(container);
                    }
                    else
                    {
                        if (containerType == null)
                        {
                            containerType = container.GetType();
                        }
                        else if (container != null && containerType != container.GetType())
                        {
                            throw new InvalidOperationException(SR.GetString("CannotRecyleHeterogeneousTypes"));
                        }
                        recyclableContainers.Enqueue(container);
                    }
                }

                if (++i >= curr.ContainerCount && curr != endRib)
                {
                    curr = curr.Next as RealizedItemBlock;
                    i = 0;
                }
            }

            // Decide where the freed items go. If the range starts a block that an unrealized
            // block precedes, they are appended there; if it ends a block that an unrealized block
            // follows, they are prepended there; otherwise a new unrealized block is linked in. vo
            // is the write offset in that block and dc the deltaCount reported to MapChanged.
            bool atStart = blockOffset == 0;
            bool atEnd = end == endRib.ItemCount - 1;
            bool mergePrev = atStart && startRib.Prev is UnrealizedItemBlock;
            bool mergeNext = atEnd && endRib.Next is UnrealizedItemBlock;

            UnrealizedItemBlock via; // hold unremoved but unrealized items
            int vo, dc;
            ItemBlock inserted = null;

            if (mergePrev)
            {
                via = (UnrealizedItemBlock)startRib.Prev;
                vo = via.ItemCount;
                dc = -via.ItemCount;  //assume no items after mergePrev
            }
            else if (mergeNext)
            {
                via = (UnrealizedItemBlock)endRib.Next;
                vo = 0;
                dc = blockOffset;
            }
            else
            {
                // The new block goes after the realized block, or just before it when the range
                // starts that block.
                via = new UnrealizedItemBlock();
                vo = 0;
                dc = blockOffset;

                inserted = atStart ? startRib.Prev : startRib;
            }

            // move unremoved unrealized items from startRib..endRib into via
            for (curr = startRib; curr != endRib; curr = (RealizedItemBlock)curr.Next)
            {
                // Each block before the last loses everything from blockOffset to its end, and
                // emptied blocks are unlinked; dc shrinks by each block's size because the next
                // source block starts that many items later.
                int currCount = curr.ItemCount;
                this.MoveItems(curr, blockOffset, currCount - blockOffset, via, vo, dc);
                vo += currCount - blockOffset;
                blockOffset = 0;
                dc -= currCount;
                if (curr.ItemCount == 0) curr.Remove();
            }

            // Number of items in the last block that follow the range; they stay realized.
            int endOffset = curr.ItemCount - 1 - end;
            this.MoveItems(curr, blockOffset, end - blockOffset + 1, via, vo, dc);

            RealizedItemBlock nextRib = endRib;

            // Trailing realized items move to offset 0: within endRib when the range started it or
            // spanned blocks, or into a new realized block when the range sat inside a single
            // block, which splits that block around the unrealized one.
            if (!atEnd)
            {
                if (startRib == endRib && !atStart)
                {
                    // the deletion is entirely within a realized block.
                    // we need a new realize block to take trailing adjacent realized items.
                    nextRib = new RealizedItemBlock();
                }
                MoveItems(curr, end + 1, endOffset, nextRib, 0, end + 1);
            }

            // link the block in between
            if (inserted != null) via.InsertAfter(inserted);
            // A split-off realized block goes right after the unrealized block.
            if (nextRib != endRib) nextRib.InsertAfter(via);

            // If the last block emptied, unlink it and merge unrealized neighbours.
            this.RemoveAndCoalesceBlocksIfNeeded(curr);
        }

        /// <summary>
        /// Releases every realized container and rebuilds the map as one unrealized block. The map
        /// is offline during release, so lookups made from host callbacks see no map, and the
        /// finally block rebuilds it even if a release throws. ResetGenerator also empties both
        /// recycle queues.
        /// </summary>
        void IItemContainerGenerator.RemoveAll()
        {
            var im = this.TakeItemMapOffline();

            try
            {
                // release the items and containers
                if (im != null)
                {
                    for (ItemBlock block = im.Next; block != im; block = block.Next)
                    {
                        var rib = block as RealizedItemBlock;
                        if (rib != null)
                        {
                            for (int i = 0; i < rib.ContainerCount; ++i)
                            {
                                this.UnlinkContainerFromItem(rib.ContainerAt(i), rib.ItemAt(i));
                            }
                        }
                    }
                }
            }
            finally
            {
                this.ResetGenerator();
            }
        }

        /// <summary>
        /// Same as Remove, but the released containers are queued for reuse.
        /// </summary>
        void IRecyclingItemContainerGenerator.Recycle(GeneratorPosition position, int count)
        {
            Remove(position, count, true);
        }

        /// <summary>
        /// Converts an item index into a GeneratorPosition using the index walk of
        /// GetBlockAndPosition.
        /// </summary>
        GeneratorPosition IItemContainerGenerator.GeneratorPositionFromIndex(int itemIndex)
        {
            // find the block and offset corresponding to the item index
            GeneratorPosition gp;
            ItemBlock block;
            int offsetFromBlockStart;
            this.GetBlockAndPosition(itemIndex, out gp, out block, out offsetFromBlockStart);

            // An index past every block ends the walk on the head with the default (-1,0), which
            // becomes (-1,1).
            if (block == this.itemMap && gp.Index == -1)
            {
                gp.Offset += 1;
            }

            return gp;
        }

        /// <summary>
        /// Inverse of GeneratorPositionFromIndex. Index -1 counts from the start for a non-negative
        /// offset, so (-1,1) is item 0, and from the end for a negative one. Otherwise the walk
        /// finds the block holding the container and adds the items before it: with
        /// [U:3][R:2][U:5], (1,2) gives 3 + 1 + 2 = 6. A position matching no container gives -1.
        /// </summary>
        int IItemContainerGenerator.IndexFromGeneratorPosition(GeneratorPosition position)
        {
            // find the block
            int gpIndex = position.Index;
            if (gpIndex == -1)
            {
                if (position.Offset >= 0)
                    return position.Offset - 1;
                else
                    return this.Items.Count + position.Offset;
            }

            if (itemMap != null)
            {
                int item = 0;
                for (ItemBlock block = itemMap.Next; block != itemMap; block = block.Next)
                {
                    if (gpIndex < block.ContainerCount)
                    {
                        return item + gpIndex + position.Offset;
                    }
                    item += block.ItemCount;
                    gpIndex -= block.ContainerCount;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches realized blocks only, so an item without a container gives null.
        /// </summary>
        public DependencyObject ContainerFromItem(object item)
        {
            DependencyObject container = null;
            int index;
            DoLinearSearch(ref container, ref item, out index);
            return container;
        }

        /// <summary>
        /// Returns the stored item, or UnsetValue when the container was never linked or the host
        /// does not claim it as its own container.
        /// </summary>
        public object ItemFromContainer(DependencyObject container)
        {
            if (container == null)
            {
                throw new System.ArgumentNullException("container");
            }

            object item = container.ReadLocalValue(ItemForItemContainerProperty);
            if (item != DependencyProperty.UnsetValue && !Host.IsHostForItemContainer(container))
            {
                item = DependencyProperty.UnsetValue;
            }
            return item;
        }

        /// <summary>
        /// Walks by item counts, so index is an item index; an unrealized item, an index past the
        /// end or an offline map gives null.
        /// </summary>
        public DependencyObject ContainerFromIndex(int index)
        {
            if (itemMap != null)
            {
                for (ItemBlock block = itemMap.Next; block != itemMap; block = block.Next)
                {
                    if (index < block.ItemCount)
                    {
                        DependencyObject container = block.ContainerAt(index);
                        return container;
                    }
                    index -= block.ItemCount;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches realized blocks for the container by reference and gives -1 when it is not
        /// there.
        /// </summary>
        public int IndexFromContainer(DependencyObject container)
        {
            if (container == null)
            {
                throw new System.ArgumentNullException("container");
            }

            object item = null;
            int index;
            DoLinearSearch(ref container, ref item, out index);
            return index;
        }

        void IContainerGeneratorInternal.Refresh()
        {
            this.Refresh();
        }

        void IContainerGeneratorInternal.Release()
        {
            ((IItemContainerGenerator)this).RemoveAll();
        }

        /// <summary>
        /// Applies the host's alternation count at this level, then passes the change to every
        /// realized group row's own generator so nested levels follow.
        /// </summary>
        void IContainerGeneratorInternal.ChangeAlternationCount()
        {
            this.UpdateMyAlternationCount();

            // we need to recurse here to update the alternation count of group containers in all subgroups
            if (IsGrouping)
            {
                for (ItemBlock itemBlock = itemMap.Next; itemBlock != itemMap; itemBlock = itemBlock.Next)
                {
                    // Unrealized blocks have no containers, so the inner loop runs only on
                    // realized blocks and the cast holds.
                    for (int i = 0; i < itemBlock.ContainerCount; i++)
                    {
                        GridViewGroupRow groupContainer = ((RealizedItemBlock)itemBlock).ContainerAt(i) as GridViewGroupRow;
                        if (groupContainer != null)
                        {
                            groupContainer.ItemContainerGeneratorInternal.ChangeAlternationCount();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves all realized containers into the recycle queues, then rebuilds the map while
        /// keeping the queue the new grouping mode will draw from; the finally block rebuilds even
        /// if recycling throws.
        /// </summary>
        internal void ReInitializeContainers()
        {
            try
            {
                this.RecycleAllRealizedContainers();
            }
            finally
            {
                this.ResetGeneratorAndReuseContainers();
            }
        }

        bool IContainerGeneratorInternal.ContainersAreGenerated
        {
            get { return Status == GeneratorStatus.ContainersGenerated; }
        }

        internal event EventHandler PanelChanged
        {
            add
            {
                EventHandler events = this.panelChanged;
                EventHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    EventHandler newEvents = (EventHandler)System.Delegate.Combine(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref panelChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
            remove
            {
                EventHandler events = this.panelChanged;
                EventHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    EventHandler newEvents = (EventHandler)System.Delegate.Remove(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref this.panelChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
        }

        internal void UpdateGroupReferences()
        {
            this.PrepareGrouping();
        }

        /// <summary>
        /// Keeps at most the first two queued containers of each kind; the rest leave the queues.
        /// </summary>
        internal void ClearExcesiveRecycleableContainers()
        {
            if (this.recyclableContainers.Count > 2)
            {
                this.recyclableContainers = new Queue<DependencyObject>(this.recyclableContainers.Take(2));
            }

            if (this.recyclableGroupContainers.Count > 2)
            {
                this.recyclableGroupContainers = new Queue<DependencyObject>(this.recyclableGroupContainers.Take(2));
            }
        }

        internal bool IsItemMapNull()
        {
            return this.itemMap == null;
        }

        #endregion // Public API

        #region Internal Properties

        /// <summary>
        /// Generator one level up; null for the top-level one.
        /// </summary>
        internal GridViewItemContainerGenerator ParentGenerator { get; private set; }
        internal int Level { get; private set; }

        /// <summary>
        /// Swapping the list moves the weak collection-change subscription from the old list to the
        /// new one; setting the same list does nothing.
        /// </summary>
        internal IList Items
        {
            get
            {
                return this.items;
            }
            set
            {
                if (items != value)
                {
                    INotifyCollectionChanged incc = items as INotifyCollectionChanged;
                    if (incc != null)
                    {
                        CollectionChangedEventManager.RemoveListener(incc, this);
                    }
                    items = value;
                    incc = items as INotifyCollectionChanged;
                    if (incc != null)
                    {
                        CollectionChangedEventManager.AddListener(incc, this);
                    }
                }
            }
        }

        /// <summary>
        /// At a grouping level the group-row queue is the one counted, otherwise the row queue.
        /// </summary>
        internal int GetRecyclableContainerCount()
        {
            if (this.IsGrouping)
                return this.recyclableGroupContainers.Count;
            else
                return this.recyclableContainers.Count;
        }

        #endregion // Internal Properties

        #region Internal Methods
        internal void OnPanelChanged()
        {
            if (panelChanged != null)
            {
                panelChanged(this, EventArgs.Empty);
            }
        }

        #endregion // Internal Methods

        #region Private Properties
        GeneratorStatus Status
        {
            get;
            set;
        }
        #endregion // Private Properties

        #region Private Methods

        /// <summary>
        /// Drops all realized containers, rebuilds the map from the current items and announces a
        /// Reset at (0,0) so listeners regenerate from scratch.
        /// </summary>
        void Refresh()
        {
            ((IItemContainerGenerator)this).RemoveAll();
            ItemsChangedEventHandler handlers = this.itemsChanged;
            if (handlers != null)
            {
                GeneratorPosition position = new GeneratorPosition(0, 0);
                handlers(this, new ItemsChangedEventArgs(NotifyCollectionChangedAction.Reset, position, 0, 0));
            }
        }


        /// <summary>
        /// StatusChanged is raised only when the status actually changes.
        /// </summary>
        private void SetStatus(GeneratorStatus value)
        {
            if (value != Status)
            {
                Status = value;

                switch (Status)
                {
                    case GeneratorStatus.GeneratingContainers:
                        itemsGenerated = int.MinValue;
                        break;

                    case GeneratorStatus.ContainersGenerated:
                        string containerName = null;
                        if (itemsGenerated >= 0)
                        {
                            DependencyObject peer = Host as DependencyObject;
                            if (peer != null)
                            {
                                containerName = (string)peer.GetValue(FrameworkElement.NameProperty);
                            }
                            if (containerName == null || containerName.Length == 0)
                            {
                                containerName = Host.GetHashCode().ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        break;
                }

                EventHandler handlers = statusChanged;
                if (handlers != null)
                {
                    handlers(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// PrepareGrouping runs first because RecreateItemMap sizes its single unrealized block
        /// from Items.Count; the map-changed notice runs last so an active generator moves to the
        /// rebuilt block.
        /// </summary>
        private void ResetGenerator()
        {
            this.PrepareGrouping();
            this.RecreateItemMap();
            this.ClearRecycleableContainers();
            this.UpdateMyAlternationCount();
            this.RaiseMapChangedEvent();
        }

        /// <summary>
        /// Same rebuild as ResetGenerator, but queued containers of the kind the new mode uses are
        /// kept.
        /// </summary>
        private void ResetGeneratorAndReuseContainers()
        {
            this.PrepareGrouping();
            this.RecreateItemMap();
            this.ClearRecycleableContainersIfNeeded();
            this.UpdateMyAlternationCount();
            this.RaiseMapChangedEvent();
        }

        private void ClearRecycleableContainers()
        {
            this.recyclableContainers = new Queue<DependencyObject>();
            this.recyclableGroupContainers = new Queue<DependencyObject>();
        }

        /// <summary>
        /// While grouping, row containers are dropped and group rows kept; otherwise the reverse.
        /// </summary>
        private void ClearRecycleableContainersIfNeeded()
        {
            if (this.IsGrouping)
            {
                this.recyclableContainers = new Queue<DependencyObject>();
            }
            else
            {
                this.recyclableGroupContainers = new Queue<DependencyObject>();
            }

        }

        /// <summary>
        /// Offset -1 tells Generator.OnMapChanged that the map was recreated, and the first
        /// unrealized block is the cursor's new block.
        /// </summary>
        private void RaiseMapChangedEvent()
        {
            if (this.mapChanged != null)
            {
                UnrealizedItemBlock uib = this.GetFirstUnrealizedItemBlock();
                this.mapChanged(null, -1, 0, uib, 0, 0);
            }
        }

        /// <summary>
        /// Detaches the map so that code reached meanwhile sees a null map; BringItemMapOnline or a
        /// rebuild restores one.
        /// </summary>
        private ItemBlock TakeItemMapOffline()
        {
            ItemBlock im = this.itemMap;
            this.itemMap = null;
            return im;
        }

        private void BringItemMapOnline(ItemBlock map)
        {
            this.itemMap = map;
        }

        /// <summary>
        /// Returns the first unrealized block, or null when every item is realized; the map is
        /// offline only during the search.
        /// </summary>
        private UnrealizedItemBlock GetFirstUnrealizedItemBlock()
        {
            // hide the map from OnMapChanged
            ItemBlock im = this.TakeItemMapOffline();

            // find the first UnrealizedItemBlock
            for (ItemBlock block = im.Next; block != im; block = block.Next)
            {
                UnrealizedItemBlock uib = block as UnrealizedItemBlock;
                if (uib != null)
                {
                    this.itemMap = im;
                    return uib;
                }
            }

            // put back the original map
            this.BringItemMapOnline(im);
            return null;
        }

        private UnrealizedItemBlock RecreateItemMap()
        {
            // recreate the table
            this.itemMap = new ItemBlock();
            // The head links to itself, forming an empty circular list.
            this.itemMap.Prev = this.itemMap.Next = this.itemMap;

            // create an single unrealized item block
            UnrealizedItemBlock uib = new UnrealizedItemBlock();
            uib.InsertAfter(this.itemMap);
            // Every item starts unrealized; an empty list yields a block with 0 items.
            uib.ItemCount = this.Items.Count;

            return uib;
        }


        /// <summary>
        /// Unlinks each realized container from its item and queues it for reuse while the map is
        /// offline; the blocks themselves are left as they are and put back online.
        /// </summary>
        private void RecycleAllRealizedContainers()
        {
            // hide the entries
            ItemBlock im = this.TakeItemMapOffline();

            // release the items and containers
            if (im != null)
            {
                for (ItemBlock block = im.Next; block != im; block = block.Next)
                {
                    this.RecycleAllRealizedContainersInBlock(block as RealizedItemBlock);
                }
            }

            // put back the entries
            this.BringItemMapOnline(im);
        }

        private void RecycleAllRealizedContainersInBlock(RealizedItemBlock rib)
        {
            if (rib == null)
            {
                return;
            }

            // release the items & containers
            for (int i = 0; i < rib.ContainerCount; ++i)
            {
                object item = rib.ItemAt(i);

                DependencyObject container = rib.ContainerAt(i);

                this.RecycleRealizedContainer(container, item);
            }
        }

        /// <summary>
        /// Unlinks the container, then queues it by its item's kind.
        /// </summary>
        private void RecycleRealizedContainer(DependencyObject container, object item)
        {
            this.UnlinkContainerFromItem(container, item);
            this.AddToRecyclableContainers(container, item);
        }

        /// <summary>
        /// Containers of IGroup items go to the group-row queue, all others to the row queue.
        /// </summary>
        private void AddToRecyclableContainers(DependencyObject container, object item)
        {
            bool isItemGroup = item is IGroup;
            if (isItemGroup)
            {
                recyclableGroupContainers.Enqueue(container);
            }
            else
            {
                recyclableContainers.Enqueue(container);
            }
        }

        // given either container or item, return the index of that entity
        // if an item is given, it must precisely match the item added to the container
        private bool DoLinearSearch(ref DependencyObject container, ref object item, out int itemIndex)
        {
            // When container is given it is matched, otherwise item is, and the other one is
            // filled in on success. The scan starts at the block holding startIndexForUIFromItem,
            // runs to the end of the map, wraps past the head and ends back at its start, so
            // repeated lookups near the last hit are short.
            itemIndex = 0;

            // Items whose type counts as primitive or value type are also compared with Equals,
            // since separately boxed values are different references; all other items must be the
            // same instance.
            bool isItemValueType = item != null ? item.GetType().IsPrimitiveOrValueType() : false;

            if (this.itemMap == null)
            {
                return false;
            }
            ItemBlock block = this.itemMap.Next;
            int blockOffset = 0;

            // get a starting place for the search
            while (blockOffset <= startIndexForUIFromItem && block != itemMap)
            {
                blockOffset += block.ItemCount;
                block = block.Next;
            }
            // The walk stops one block past the one covering the cached index, so step back;
            // blockOffset then becomes that block's first item index.
            block = block.Prev;    // undo the overrun

            // undo the overrun of the offset
            blockOffset -= block.ItemCount;

            // what offset should we start with in that block?
            RealizedItemBlock rib = block as RealizedItemBlock;
            int offset;
            // Resume at the cached item inside a realized block, or at 0 if the block has shrunk
            // below it; an unrealized block has nothing to scan.
            if (rib != null)
            {
                offset = this.startIndexForUIFromItem - blockOffset;
                if (offset >= rib.ItemCount)
                    offset = 0;
            }
            else
            {
                offset = 0;
            }

            // do the linear search at any opportunity
            ItemBlock saveblock = block;
            int saveoffset = offset;
            int stop = block.ItemCount;

            for (; ; )
            {
                if (rib != null)
                {
                    for (; offset < stop; ++offset)
                    {
                        bool found = false;
                        if (container != null)
                        {
                            if (rib.ContainerAt(offset) == container)
                            {
                                found = true;
                                item = rib.ItemAt(offset);
                            }
                        }
                        else if (item == rib.ItemAt(offset) || (isItemValueType ? object.Equals(item, rib.ItemAt(offset)) : false))
                        {
                            found = true;
                            container = rib.ContainerAt(offset);
                        }

                        if (found)
                        {
                            // remember where we ended up for next time
                            this.startIndexForUIFromItem = blockOffset + offset;
                            // The absolute index is the offset plus all items in blocks before
                            // this one.
                            itemIndex += (offset + this.GetCount(block));
                            return true;
                        }
                    }
                    // Back at the starting slot after wrapping: nothing matched.
                    if (block == saveblock && offset == saveoffset)
                    {
                        itemIndex = -1;
                        return false;
                    }
                }

                // advance to the next block
                blockOffset += block.ItemCount;
                offset = 0;
                block = block.Next;
                // Skip the head when wrapping round to the first block.
                if (block == itemMap)
                {
                    block = block.Next;
                    blockOffset = 0;
                }
                stop = block.ItemCount;
                rib = block as RealizedItemBlock;

                // On returning to the start block only the slots before the starting offset are
                // left; if that block is unrealized the search ends.
                if (block == saveblock)
                {
                    if (rib == null)
                        break;
                    stop = saveoffset;
                }
            } // end linear search loop
            itemIndex = -1;
            return false;
        }

        /// <summary>
        /// Counts the items in all blocks from the first one up to, but not including, stop.
        /// </summary>
        int GetCount(ItemBlock stop)
        {
            int index = 0;
            ItemBlock block = itemMap;
            for (ItemBlock b = block.Next; b != stop; b = b.Next)
            {
                RealizedItemBlock rb = b as RealizedItemBlock;
                if (rb != null)
                {
                    index += rb.ItemCount;
                }
                else
                {
                    index += b.ItemCount;
                }
            }
            return index;
        }

        void UpdateMyAlternationCount() // implements IContainerGeneratorInternal.ChangeAlternationCount
        {
            if (alternationCount == Host.AlternationCount)
                return;

            // have we started generating any containers?
            // The item map is initialized with an UnrealizedItemBlock containing the entire item list.
            // When we start generating we add realized blocks.
            // So if the only block is Unrealized, we know we haven't started realizing.

            ItemBlock block = this.itemMap.Next;
            int i = 0;

            // i stays 0, so this skips leading blocks without containers; the head's int.MaxValue
            // stops it, so reaching the head means nothing is realized yet.
            while (i == block.ContainerCount)
                block = block.Next;

            // Existing containers matter only once something is realized: a count that drops to 0
            // removes the alternation index from every realized container, while a positive count
            // is only recorded.
            if (block != this.itemMap)
            {
                if (Host.AlternationCount > 0)
                {
                    alternationCount = Host.AlternationCount;
                }
                else if (alternationCount > 0)
                {
                    // clear the annotations from existing containers
                    for (; block != this.itemMap; block = block.Next)
                    {
                        for (i = 0; i < block.ContainerCount; ++i)
                        {
                            BaseItemsControl.ClearAlternationIndex(((RealizedItemBlock)block).ContainerAt(i));
                        }
                    }
                }
            }

            alternationCount = Host.AlternationCount;
        }
        private IGeneratorHost Host { get; set; }
        private DependencyObject Peer { get; set; }

        /// <summary>
        /// True whenever Items is not the host's view itself: at level 0 when the view's groups are
        /// used, and in a child generator whose group row has a group.
        /// </summary>
        private bool IsGrouping => !object.ReferenceEquals(this.Items, this.Host.View);

        #region Generator Support

        // given a GeneratorPosition, turn it into  a BlockItem reference
        // and an offset into that block.
        private void MoveToPosition(GeneratorPosition position, GeneratorDirection direction,
            bool allowStartAtRealizedItem, ref GeneratorState state)
        {
            if (itemMap == null)
            {
                return;
            }

            ItemBlock block = itemMap;
            int itemIndex = 0;

            // A realized container index: whole blocks are skipped until the remaining index falls
            // inside one, and unrealized blocks, having no containers, are passed over while their
            // items add to Count and ItemIndex.
            if (position.Index != -1)
            {
                int blockCount = 0, offset = position.Index;

                block = block.Next;
                while (offset >= block.ContainerCount)
                {
                    blockCount += block.ItemCount;
                    offset -= block.ContainerCount;
                    itemIndex += block.ItemCount;
                    block = block.Next;
                }
                state.Block = block;
                state.Offset = offset;
                state.Count = blockCount;
                state.ItemIndex = itemIndex + offset;
            }
            else
            {
                // Index -1 means before the first item: the cursor sits on the head with ItemIndex
                // -1.
                state.Block = block;
                state.Offset = 0;
                state.Count = 0;
                state.ItemIndex = itemIndex - 1;  //BeforeFirstItem
            }

            int delta = position.Offset;

            // there are two ways we might have wound up in the middle of a block.
            // either starting generation in the middle of unrealized items,
            // or starting in the middle of realized items.  If we're starting up
            // in the middle of a realized block (which we prefer not to happen),
            // we have to adjust so that the next item generated is the requested
            // item (i.e. so that it has no effect on the 'offset')

            if (delta == 0 &&
                (!allowStartAtRealizedItem || state.Block == itemMap))
            {
                // On the head, or when starting at a realized item is not allowed, a zero offset
                // becomes one step in the walking direction.
                delta = direction == GeneratorDirection.Forward ? 1 : -1;
            }

            // The first step is always taken, even out of a realized block; further steps cross
            // realized blocks only when allowStartAtRealizedItem is true. Example: (-1,1) forward
            // steps once from the head to item 0.
            if (delta > 0)
            {
                state.Block.MoveForward(ref state, true);

                while (--delta > 0)
                {
                    state.Block.MoveForward(ref state, allowStartAtRealizedItem);
                }
            }
            else if (delta < 0)
            {
                // Walking backward from the head starts just past the last item, so one step lands
                // on the last item.
                if (state.Block == itemMap)
                {
                    state.ItemIndex = state.Count = this.Items.Count;
                }

                state.Block.MoveBackward(ref state, true);

                while (++delta < 0)
                {
                    state.Block.MoveBackward(ref state, allowStartAtRealizedItem);
                }
            }
        }


        // Given a block that consists of unrealized items and an
        // offset that contains the item at the given index, do whatever
        // is necessary to realize the corresponding item.
        private void Realize(UnrealizedItemBlock block, int offset,
                    object item, DependencyObject container)
        {
            RealizedItemBlock rib;
            int newOffset;
            // The item can join a neighbouring realized block only if it sits at the matching edge
            // of its unrealized block.
            RealizedItemBlock prevRib = offset == 0 ? block.Prev as RealizedItemBlock : null;
            RealizedItemBlock nextRib = offset == block.ItemCount - 1 ? block.Next as RealizedItemBlock : null;

            // Example: a previous realized block of 3 and the item at offset 0 of an unrealized
            // block of 10. The item goes to slot 3 of the realized block, then the remaining 9
            // items shift down one place inside the unrealized block, which now starts one item
            // later.
            if (prevRib != null && prevRib.ItemCount < ItemBlock.BlockSize)
            {
                // it's at the start of the block.  If the previous block is realized,
                // and still has room, add it to the end of the previous block.
                rib = prevRib;
                newOffset = rib.ItemCount;
                this.MoveItems(block, offset, 1, rib, newOffset, -rib.ItemCount);
                this.MoveItems(block, 1, block.ItemCount, block, 0, 1);
            }
            else if (nextRib != null && nextRib.ItemCount < ItemBlock.BlockSize)
            {
                // it's at the end of the block.  If the next block is realized,
                // and still has room, add it to the start of the next block.
                rib = nextRib;
                // Slot 0 of the next block is freed first, the block now starting one item
                // earlier; the item then moves in with deltaCount offset, since that block begins
                // offset items after the unrealized one.
                newOffset = 0;
                this.MoveItems(rib, 0, rib.ItemCount, rib, 1, -1);
                this.MoveItems(block, offset, 1, rib, newOffset, offset);
            }
            else
            {
                // Didn't match any of the special-cases. Create a new block and move items into it.
                newOffset = 0;
                // Neighbours are full or not realized, so a new realized block takes the item:
                // before the unrealized block for its first item, after it for its last item, and
                // in the middle the unrealized block is split in two.
                rib = new RealizedItemBlock();

                if (offset == 0)
                {
                    rib.InsertBefore(block);
                    this.MoveItems(block, offset, 1, rib, newOffset, 0);
                    this.MoveItems(block, 1, block.ItemCount, block, 0, 1);
                }
                else if (offset == block.ItemCount - 1)
                {
                    rib.InsertAfter(block);
                    this.MoveItems(block, offset, 1, rib, newOffset, offset);
                }
                else
                {
                    // it's in the middle - need to add a new UnrealizedItemBlock
                    UnrealizedItemBlock uib = new UnrealizedItemBlock();
                    // Both are inserted after block, rib second, giving block, rib, uib; the tail
                    // after the item moves to uib before the item moves to rib.
                    uib.InsertAfter(block);
                    rib.InsertAfter(block);
                    this.MoveItems(block, offset + 1, block.ItemCount - offset - 1, uib, 0, offset + 1);
                    this.MoveItems(block, offset, 1, rib, 0, offset);
                }
            }

            // Now that we've moved out this item, see if there's anything that depends on
            // the block containing it being non-empty.
            this.RemoveAndCoalesceBlocksIfNeeded(block);

            // and set up the container
            rib.RealizeItem(newOffset, item, container);
        }

        /// <summary>
        /// Unlinks an empty block other than the head. If that leaves two unrealized blocks side by
        /// side, the later one's items move into the earlier one and the later block is unlinked
        /// too; the removed block's old Prev and Next are used to find them.
        /// </summary>
        private void RemoveAndCoalesceBlocksIfNeeded(ItemBlock block)
        {
            // If the block is empty, take it out of the linked list
            if (block != null && block != this.itemMap && block.ItemCount == 0)
            {
                block.Remove();

                // if the block preceding this one is an UnrealizedItemBlock, and so is the following,
                // merge them and remove the following
                if (block.Prev is UnrealizedItemBlock && block.Next is UnrealizedItemBlock)
                {
                    this.MoveItems(block.Next, 0, block.Next.ItemCount, block.Prev, block.Prev.ItemCount, -block.Prev.ItemCount - 1);
                    block.Next.Remove();
                }
            }
        }

        // move data from one block to another, and update the handlers as well
        private void MoveItems(
            ItemBlock block, int offset, int count,
            ItemBlock newBlock, int newOffset,
            int deltaCount
        )
        {
            // Entries are copied only between realized blocks; a realized source that keeps other
            // items has the moved slots cleared. Counts change for any pair, staying the same when
            // source and destination are one block, and the notice lets the active generator
            // follow the move.
            RealizedItemBlock sourceBlock = block as RealizedItemBlock;
            RealizedItemBlock destBlock = newBlock as RealizedItemBlock;

            if (sourceBlock != null && destBlock != null)
            {
                destBlock.CopyEntries(sourceBlock, offset, count, newOffset);
            }
            else if (sourceBlock != null && sourceBlock.ItemCount > count)
            {
                sourceBlock.ClearEntries(offset, count);
            }
            block.ItemCount -= count;
            newBlock.ItemCount += count;

            if (this.mapChanged != null)
            {
                this.mapChanged(block, offset, count, newBlock, newOffset, deltaCount);
            }
        }
        /// <summary>
        /// A queued container is reused and reported as not newly realized, and linking then keeps
        /// its DataContext rather than clearing it first; with an empty queue the host makes one.
        /// </summary>
        private DependencyObject ContainerForItem(object item, ref bool isNewlyRealized)
        {
            DependencyObject container = null;
            if (recyclableContainers.Count > 0)
            {
                container = recyclableContainers.Dequeue();
                isNewlyRealized = false;
            }
            else
            {
                container = this.Host.GetContainerForItem(item);
            }
            LinkContainerToItem(container, item, !isNewlyRealized);
            return container;
        }

        /// <summary>
        /// Same as ContainerForItem with the group-row queue; a newly made group row also gets a
        /// child generator, while a recycled one keeps the generator it had.
        /// </summary>
        private DependencyObject ContainerForGroup(IGroup group, ref bool isNewlyRealized)
        {
            DependencyObject container = null;
            if (recyclableGroupContainers.Count > 0)
            {
                container = recyclableGroupContainers.Dequeue();
                isNewlyRealized = false;
            }
            else
            {
                container = this.Host.GetContainerForItem(group);
            }
            LinkContainerToItem(container, group, !isNewlyRealized);
            var groupItemContainer = container as GridViewGroupRow;
            if (groupItemContainer != null)
            {
                if (isNewlyRealized)
                {
                    groupItemContainer.SetItemContainerGenerator(new GridViewItemContainerGenerator(this, groupItemContainer));
                }
            }
            return container;
        }

        /// <summary>
        /// Chooses the list this generator maps and, at level 0, tells the host whether grouping is
        /// on. Level 0 prefers the collection view's groups and falls back to the view; a child
        /// generator uses its group row's items, or the view when the row has no group.
        /// </summary>
        private void PrepareGrouping()
        {
            IList newItems = null;

            if (this.Level == 0)
            {
                // We need to get information about the view and the top-level groups from the CollectionView.
                GridViewDataControl dataControl = this.Host as GridViewDataControl;
                // In this state (inner collection view, ItemsSource differing from the source
                // collection, no items and no grouping) the view is used directly without asking
                // for groups.
                if (dataControl != null && dataControl.Items.CollectionView is InnerCollectionView && dataControl.ItemsSource != dataControl.Items.SourceCollection && dataControl.Items.Count == 0 && !dataControl.IsGrouping)
                {
                    newItems = this.Host.View;
                }
                else
                {
                    ICollectionView cv = this.Host.View.CollectionView;
                    if (cv != null)
                    {
                        newItems = cv.Groups;
                    }
                    if (newItems == null)
                    {
                        newItems = this.Host.View;
                    }
                }
            }
            else
            {
                // We need to generate rows for the items in the group.
                GridViewGroupRow peer = Peer as GridViewGroupRow;
                IGroup peerGroup = peer.Group;
                if (peerGroup != null)
                {
                    newItems = peer.Items;
                }
                else
                {
                    newItems = this.Host.View;
                }
            }

            this.Items = newItems;

            if (this.Level == 0 && this.Host != null)
            {
                Host.SetIsGrouping(IsGrouping);
            }
        }

        #endregion // Generator Support

        #region Peer Support

        /// <summary>
        /// Called by a child generator whose list became empty. If the group's row is realized, its
        /// container is removed and an ItemsChanged Remove is raised; an unrealized group row stays
        /// in the map.
        /// </summary>
        private void OnSubgroupBecameEmpty(IGroup group)
        {
            GeneratorPosition position = this.PositionFromIndex(Items.IndexOf(group));
            if (position.Offset == 0 && position.Index >= 0)
            {
                ((IItemContainerGenerator)this).Remove(position, 1);
                ItemsChangedEventHandler handlers = this.itemsChanged;
                if (handlers != null)
                {
                    handlers(this, new ItemsChangedEventArgs(NotifyCollectionChangedAction.Remove, position, 1, 1));
                }
            }
        }

        private GeneratorPosition PositionFromIndex(int itemIndex)
        {
            GeneratorPosition p;
            ItemBlock block;
            int offset;
            this.GetBlockAndPosition(itemIndex, out p, out block, out offset);
            return p;
        }

        /// <summary>
        /// With a known index the lookup is by index and that index is reported back as is;
        /// otherwise the item is searched for by value.
        /// </summary>
        private void GetBlockAndPosition(object item, int itemIndex, bool deletedFromItems,
            out GeneratorPosition position, out ItemBlock block, out int offsetFromBlockStart, out int correctIndex)
        {
            // If itemIndex is provided, look the position up by index.
            // Otherwise the item may have been removed from the items before we get here -
            // i.e. we don't know which block it's in.  Or even its index!
            if (itemIndex >= 0)
            {
                GetBlockAndPosition(itemIndex, out position, out block, out offsetFromBlockStart);
                correctIndex = itemIndex;
            }
            else
            {
                GetBlockAndPosition(item, deletedFromItems, out position, out block, out offsetFromBlockStart, out correctIndex);
            }
        }

        /// <summary>
        /// Walks blocks by item count. A hit in a realized block gives (containers before plus
        /// offset, 0); a hit in an unrealized block gives (last container before it, offset plus
        /// 1). Example: with [U:3][R:2][U:5], item 4 gives (1,0) and item 6 gives (1,2). A negative
        /// index, an index past the end or an offline map leaves (-1,0).
        /// </summary>
        private void GetBlockAndPosition(int itemIndex,
            out GeneratorPosition position, out ItemBlock block, out int offsetFromBlockStart)
        {
            position = new GeneratorPosition(-1, 0);
            block = null;
            offsetFromBlockStart = itemIndex;

            if (itemMap == null || itemIndex < 0)
            {
                return;
            }

            // loop invariants:
            //  - idx is the internal part of the GP, i.e. how many containers into
            //     the map the indexed items appears
            int idx = 0;

            for (block = this.itemMap.Next; block != itemMap; block = block.Next)
            {
                if (offsetFromBlockStart >= block.ItemCount)
                {
                    idx += block.ContainerCount;
                    offsetFromBlockStart -= block.ItemCount;
                }
                else
                {
                    if (block.ContainerCount > 0)
                    {
                        position = new GeneratorPosition(idx + offsetFromBlockStart, 0);
                    }
                    else
                    {
                        position = new GeneratorPosition(idx - 1, offsetFromBlockStart + 1);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Locates an item whose index is unknown. Realized blocks are searched with Equals. An
        /// unrealized block is taken as the owner when the item now right after it in Items equals
        /// the first item of the following realized block, since the counts line up only if the
        /// missing item is in this block; a trailing unrealized block matches when it is the only
        /// block or Items.Count fits. No match throws.
        /// </summary>
        private void GetBlockAndPosition(object item, bool deletedFromItems,
            out GeneratorPosition position, out ItemBlock block, out int offsetFromBlockStart, out int correctIndex)
        {
            correctIndex = 0;
            int idx = 0;  // idx is the internal part of the the GP
            offsetFromBlockStart = 0;

            // With deletedFromItems, Items is already one shorter than the map, so lookups into
            // Items shift back by one.
            int deletionOffset = deletedFromItems ? 1 : 0; // account for element already deleted from ItemCollection

            position = new GeneratorPosition(-1, 0);

            for (block = itemMap.Next; block != itemMap; block = block.Next)
            {
                RealizedItemBlock rib = block as RealizedItemBlock;
                if (rib != null)
                {
                    offsetFromBlockStart = rib.OffsetOfItem(item);
                    if (offsetFromBlockStart >= 0)
                    {
                        position = new GeneratorPosition(idx + offsetFromBlockStart, 0);
                        correctIndex += offsetFromBlockStart;
                        break;
                    }
                }
                else if (block is UnrealizedItemBlock)
                {
                    bool found = false;

                    rib = block.Next as RealizedItemBlock;
                    if (rib != null && rib.ContainerCount > 0)
                    {
                        found = object.Equals(rib.ItemAt(0), this.Items[correctIndex + block.ItemCount - deletionOffset]);
                    }
                    else if (block.Next == itemMap)
                    {
                        found = block.Prev == itemMap || (this.Items.Count == correctIndex + block.ItemCount - deletionOffset);
                    }

                    if (found)
                    {
                        offsetFromBlockStart = 0;
                        position = new GeneratorPosition(idx - 1, 1);
                        break;
                    }
                }

                correctIndex += block.ItemCount;
                idx += block.ContainerCount;
            }

            if (block == itemMap)
            {
                throw new System.InvalidOperationException(Telerik.Windows.Controls.GridView.SR.GetString("CannotFindRemovedItem"));
            }
        }

        #endregion // Peer Support

        #region Container/Item Support
        private static void LinkContainerToItem(DependencyObject container, object item, bool isRecycled)
        {
            if (container != null)
            {
                // the new values may equal the old values, so we need to clear them
                // before resetting.  In a Binding option, some identity comparisons
                // may fail otherwise, because the binding will use a clone of the
                // data context.
                container.ClearValue(ItemForItemContainerProperty);
                container.SetValue(ItemForItemContainerProperty, item);
                // A container that is its own item keeps its DataContext; otherwise DataContext
                // becomes the item, and only a fresh container has it cleared first.
                if (container != item)
                {
                    if (!isRecycled)
                    {
                        container.ClearValue(FrameworkElement.DataContextProperty);
                    }
                    container.SetValue(FrameworkElement.DataContextProperty, item);
                }
            }
        }

        private void UnlinkContainerFromItem(DependencyObject container, object item)
        {
            UnlinkContainerFromItem(container, item, false);
        }

        /// <summary>
        /// Clears the item link and, for a recycled container that is not its own item, a
        /// data-bound DataContext; the host then clears its own state for the container.
        /// </summary>
        private void UnlinkContainerFromItem(DependencyObject container, object item, bool isRecycled)
        {
            if (container != null)
            {
                container.ClearValue(ItemForItemContainerProperty);
                if (isRecycled && container != item)
                {
                    DependencyProperty dataContextProperty = FrameworkElement.DataContextProperty;
                    bool hasBinding = BindingOperations.IsDataBound(container, dataContextProperty);
                    if (hasBinding)
                    {
                        container.ClearValue(dataContextProperty);
                    }
                }
                Host.ClearContainerForItem(container, item);
            }
        }
        #endregion // Container/Item Support

        #region Updating the container/item support

        /// <summary>
        /// Handles only collection-change events and returns true for them. When an application
        /// exists and the call arrives off its dispatcher thread, handling is queued to that
        /// dispatcher; otherwise it runs at once.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                if (Application.Current != null)
                {
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        this.OnCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.OnCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
                        }));
                    }
                }
                else
                {
                    this.OnCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
                }
                return true;
            }
            return false;
        }

        private void ValidateAndCorrectIndex(object item, ref int index)
        {
            // if the backing binding doesn't support indexed access to the ItemCollection,
            // we'll have computed a bogus index, which we must instead find explicitly.
            if (index >= 0)
                return;

            // item should be in the collection - find it explicitly
            index = Items.IndexOf(item);
            if (index < 0)
            {
                throw new System.InvalidOperationException(Telerik.Windows.Controls.GridView.SR.GetString("CollectionAddEventMissingItem, item"));
            }
        }

        /// <summary>
        /// Applies one collection change to the map. With alternation active, any add or remove
        /// rebuilds everything through Refresh. An add or remove whose first element is itself a
        /// list is a batch: one element is handled as a single change, while several are applied
        /// silently and announced by one ItemsChanged. Replace and Move use only the first old and
        /// new items.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            int index = -1;
            if (alternationCount > 0 && args != null)
            {
                if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Remove)
                {
                    GridViewDataControl dataControl = this.Host as GridViewDataControl;
                    if (dataControl != null && dataControl.InternalScrollHost != null)
                    {
                        dataControl.InternalScrollHost.InvalidateMeasure();
                    }

                    // if we're annotating items with alternation information
                    // (i.e. even/odd), then all we need to do is rebuild the
                    // map (which is the fast path for RemoveAll)
                    this.Refresh();
                    return;
                }
            }

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    IList addedBatch = args.NewItems[0] as IList;
                    if (addedBatch != null)
                    {
                        index = args.NewStartingIndex;
                        if (addedBatch.Count == 1)
                        {
                            this.OnItemAdded(addedBatch[0], index, true);
                        }
                        else if (addedBatch.Count > 1)
                        {
                            // Each added item takes the next index; the combined notice uses
                            // position (-1,0) and reports no existing containers.
                            for (int i = 0; i < addedBatch.Count; i++)
                            {
                                this.OnItemAdded(addedBatch[i], index + i, false);
                            }

                            ItemsChangedEventHandler handler1 = this.itemsChanged;
                            if (handler1 != null)
                            {
                                handler1(this, new ItemsChangedEventArgs(NotifyCollectionChangedAction.Add, new GeneratorPosition(-1, 0), addedBatch.Count, 0));
                            }
                        }
                    }
                    else
                    {
                        this.OnItemAdded(args.NewItems[0], args.NewStartingIndex, true);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    IList removedBatch = args.OldItems[0] as IList;
                    if (removedBatch != null)
                    {
                        index = args.OldStartingIndex;
                        if (removedBatch.Count == 1)
                        {
                            this.OnItemRemoved(removedBatch[0], index, true);
                        }
                        else if (removedBatch.Count > 1)
                        {
                            // Every removed item is looked up at the same index, since each
                            // removal shifts the rest down by one.
                            foreach (object item in removedBatch)
                            {
                                this.OnItemRemoved(item, index, false);
                            }

                            ItemsChangedEventHandler handler2 = this.itemsChanged;
                            if (handler2 != null)
                            {
                                GeneratorPosition position;
                                ItemBlock block;
                                int stub1, stub2;
                                // The notice's position is looked up by the starting index in the
                                // updated map, and its container count is capped by that block's
                                // containers.
                                this.GetBlockAndPosition(removedBatch[0], index, true, out position, out block, out stub1, out stub2);
                                handler2(this, new ItemsChangedEventArgs(NotifyCollectionChangedAction.Remove, position, removedBatch.Count, Math.Min(removedBatch.Count, block.ContainerCount)));
                            }
                        }
                    }
                    else
                    {
                        this.OnItemRemoved(args.OldItems[0], args.OldStartingIndex, true);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    this.OnItemReplaced(args.OldItems[0], args.NewItems[0], args.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Move:
                    this.OnItemMoved(args.OldItems[0], args.OldStartingIndex, args.NewStartingIndex);
                    break;
            }
        }

        /// <summary>
        /// Inserts one unrealized item at index. The walk finds the block covering index while p
        /// collects -1 plus the containers before that block, and p.Offset is set to offset plus
        /// one.
        /// </summary>
        private void OnItemAdded(object item, int index, bool shouldNotify)
        {
            this.ValidateAndCorrectIndex(item, ref index);

            // prepare a new GeneratorPosition in case it's needed
            GeneratorPosition p = new GeneratorPosition(-1, 0);

            ItemBlock block = this.itemMap.Next;
            int offset = index;

            while (block != this.itemMap && offset >= block.ItemCount)
            {
                offset -= block.ItemCount;
                p.Index += block.ContainerCount;
                block = block.Next;
            }

            p.Offset = offset + 1;  // move to the item after

            UnrealizedItemBlock uib = block as UnrealizedItemBlock;
            // Inside an unrealized block, the item at offset shifts one place right so a generator
            // cursor there follows it, and the block grows by one.
            if (uib != null)
            {
                this.MoveItems(uib, offset, 1, uib, offset + 1, 0);
                uib.ItemCount++;
            }
            else if ((offset == 0 || block == this.itemMap) && (uib = block.Prev as UnrealizedItemBlock) != null)
            {
                // otherwise put the new item into the preceding unrealized block
                // to avoid shifting items in the typical Add() case
                uib.ItemCount++;
            }
            else
            {
                // create a new unrealized block and add the new item into it
                uib = new UnrealizedItemBlock();
                // New one-item unrealized block. Inside a realized block that block is split
                // first: inserting at 2 into [R:4] moves items 2 and 3 into a new realized block,
                // giving [R:2][U:1][R:2] and position (1,1).
                uib.ItemCount = 1;

                if (offset > 0)
                {
                    RealizedItemBlock rib;
                    if ((rib = block as RealizedItemBlock) != null)
                    {
                        RealizedItemBlock newRib = new RealizedItemBlock();
                        this.MoveItems(rib, offset, rib.ItemCount - offset, newRib, 0, offset);
                        newRib.InsertAfter(rib);
                        p.Index += block.ContainerCount;
                        p.Offset = 1;
                        block = newRib;
                    }
                }

                uib.InsertBefore(block);
            }

            // Lets the active generator shift its cursor for the insert.
            if (this.mapChanged != null)
            {
                this.mapChanged(null, index, 1, null, 0, 0);
            }

            // Add notices report one item and no containers.
            if (shouldNotify && this.itemsChanged != null)
            {
                this.itemsChanged(this, new ItemsChangedEventArgs(
                                        NotifyCollectionChangedAction.Add, p, 1, 0));
            }
        }

        /// <summary>
        /// Removes one item from the map, then tells the generator and listeners, unlinks its
        /// container if it had one and, in a child generator whose list is now empty, asks the
        /// parent to drop the group row.
        /// </summary>
        private void OnItemRemoved(object item, int itemIndex, bool shouldNotify)
        {
            DependencyObject container = null;
            int visualIndex = 0;

            // remove the item from its block
            GeneratorPosition gp;
            ItemBlock block;
            int offset;
            int correctedIndex;
            // deletedFromItems is true because Items no longer holds the item when it is searched
            // for by value.
            this.GetBlockAndPosition(item, itemIndex, true, out gp, out block, out offset, out correctedIndex);

            RealizedItemBlock rib = block as RealizedItemBlock;
            if (rib != null)
            {
                visualIndex = 1;
                container = rib.ContainerAt(offset);
            }
            // Closes the gap by moving the items after offset one place left, then shrinks the
            // block.
            this.MoveItems(block, offset + 1, block.ItemCount - offset - 1, block, offset, 0);
            block.ItemCount--;

            // now see if this was the last item in the block - if so, remove the block and merge
            // the neighbors.
            this.RemoveAndCoalesceBlocksIfNeeded(block);

            // inform of the change to the map
            if (this.mapChanged != null)
            {
                // Count -1 marks a removal for the generator's cursor adjustment.
                this.mapChanged(null, itemIndex, -1, null, 0, 0);
            }

            if (shouldNotify && this.itemsChanged != null)
            {
                this.itemsChanged(this, new ItemsChangedEventArgs(
                                        NotifyCollectionChangedAction.Remove, gp, 1, visualIndex));
            }

            // The container is unlinked only after ItemsChanged has been raised.
            if (container != null)
            {
                UnlinkContainerFromItem(container, item);
            }

            // The group comes from the link set when the group row was realized; a row without
            // that link skips this.
            if (this.Level > 0 && this.Items.Count == 0)
            {
                var peer = (GridViewGroupRow)Peer;
                IGroup peerGroup = peer.ReadLocalValue(ItemForItemContainerProperty) as IGroup;
                if (peerGroup != null)
                {
                    ParentGenerator.OnSubgroupBecameEmpty(peerGroup);
                }
            }
        }

        /// <summary>
        /// Only a realized item is updated: its container is kept, relinked to the new item and
        /// prepared again, and a Replace is raised; an unrealized item needs no map change and no
        /// notice.
        /// </summary>
        private void OnItemReplaced(object oldItem, object newItem, int index)
        {
            GeneratorPosition position;
            ItemBlock block;
            int offset, stub;
            this.GetBlockAndPosition(oldItem, index, false, out position, out block, out offset, out stub);

            RealizedItemBlock rib = block as RealizedItemBlock;
            if (rib != null)
            {
                DependencyObject container = rib.ContainerAt(offset);
                rib.RealizeItem(offset, newItem, container);
                LinkContainerToItem(container, newItem, true);
                Host.PrepareItemContainer(container, newItem);
                if (this.itemsChanged != null)
                {
                    this.itemsChanged(this,
                        new ItemsChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        position, 1, 1));
                }
            }
        }

        /// <summary>
        /// Takes the item out as OnItemRemoved does, then inserts an unrealized slot at newIndex as
        /// OnItemAdded does. Listeners get one Move notice; afterwards a container that still has
        /// the same visual parent is realized again at its new slot, and any other container is
        /// unlinked.
        /// </summary>
        private void OnItemMoved(object item, int oldIndex, int newIndex)
        {
            DependencyObject container = null;
            int visualIndex = 0;

            // remove the item from its block
            UnrealizedItemBlock block;
            GeneratorPosition gp;
            ItemBlock itemBlock;
            int offset, stub;
            // Looked up by oldIndex, where the map still holds the item.
            this.GetBlockAndPosition(item, oldIndex, true, out gp, out itemBlock, out offset, out stub);

            GeneratorPosition removeInfo = gp;

            RealizedItemBlock rib = itemBlock as RealizedItemBlock;
            if (rib != null)
            {
                visualIndex = 1;
                container = rib.ContainerAt(offset);
            }

            this.MoveItems(itemBlock, offset + 1, itemBlock.ItemCount - offset - 1, itemBlock, offset, 0);
            itemBlock.ItemCount--;

            // now see if this was the last item in the block - if so, remove the block and merge
            // the neighbors.
            this.RemoveAndCoalesceBlocksIfNeeded(itemBlock);

            // now add it into the block that covers the new index
            gp = new GeneratorPosition(-1, 0);
            itemBlock = this.itemMap.Next;
            offset = newIndex;
            while (itemBlock != this.itemMap && offset >= itemBlock.ItemCount)
            {
                offset -= itemBlock.ItemCount;
                // In this walk the position counts unrealized items since the last container, so
                // the offset restarts at each realized block.
                if (itemBlock.ContainerCount > 0)
                {
                    gp.Index += itemBlock.ContainerCount;
                    gp.Offset = 0;
                }
                else
                {
                    gp.Offset += itemBlock.ItemCount;
                }
                itemBlock = itemBlock.Next;
            }
            gp.Offset += offset + 1;  // move to the item after

            block = itemBlock as UnrealizedItemBlock;
            if (block != null)
            {
                this.MoveItems(block, offset, 1, block, offset + 1, 0);
                block.ItemCount++;
            }
            else if ((offset == 0 || itemBlock == this.itemMap) && (block = itemBlock.Prev as UnrealizedItemBlock) != null)
            {
                // otherwise put the new item into the preceding unrealized block
                // to avoid shifting items in the typical Add() case
                block.ItemCount++;
                // The slot is the last one of that block, for the Realize call below.
                offset = block.ItemCount - 1;
            }
            else
            {
                // create a new unrealized block and add the new item into it
                block = new UnrealizedItemBlock();
                block.ItemCount = 1;

                if (offset > 0)
                {
                    if ((rib = itemBlock as RealizedItemBlock) != null)
                    {
                        RealizedItemBlock newRib = new RealizedItemBlock();
                        this.MoveItems(rib, offset, rib.ItemCount - offset, newRib, 0, offset);
                        newRib.InsertAfter(rib);
                        gp.Index += itemBlock.ContainerCount;
                        gp.Offset = 1;
                        offset = 0;
                        itemBlock = newRib;
                    }
                }

                block.InsertBefore(itemBlock);
            }

            // Record the container's visual parent before listeners handle the move, to compare
            // afterwards.
            DependencyObject parent = null;
            if (container != null)
            {
                parent = VisualTreeHelper.GetParent(container);
            }

            if (this.itemsChanged != null)
            {
                this.itemsChanged(this,
                    new ItemsChangedEventArgs(NotifyCollectionChangedAction.Move,
                        gp, removeInfo, 1, visualIndex));
            }

            if (container != null)
            {
                // No parent before, or a different parent after, means the container was not kept;
                // otherwise it goes back into the map at block and offset, which point at the new
                // unrealized slot.
                if (parent == null || VisualTreeHelper.GetParent(container) != parent)
                {
                    this.UnlinkContainerFromItem(container, item);
                }
                else
                {
                    this.Realize(block, offset, item, container);
                }
            }

            if (this.alternationCount > 0)
            {
                int minIndex = Math.Min(oldIndex, newIndex);
                this.GetBlockAndPosition(minIndex, out gp, out itemBlock, out offset);
            }
        }
        #endregion

        #endregion // Private Methods

        #region Events

        /// <summary>
        /// Private notice of map edits; only the generator subscribes, in its constructor, and it
        /// unsubscribes in Dispose.
        /// </summary>
        private event MapChangedHandler MapChanged
        {
            add
            {
                MapChangedHandler events = this.mapChanged;
                MapChangedHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    MapChangedHandler newEvents = (MapChangedHandler)System.Delegate.Combine(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref mapChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
            remove
            {
                MapChangedHandler events = this.mapChanged;
                MapChangedHandler alteredEvents;
                do
                {
                    alteredEvents = events;
                    MapChangedHandler newEvents = (MapChangedHandler)System.Delegate.Remove(alteredEvents, value);
                    events = System.Threading.Interlocked.CompareExchange(ref this.mapChanged, newEvents, alteredEvents);
                }
                while (events != alteredEvents);
            }
        }
        #endregion
    }
}
