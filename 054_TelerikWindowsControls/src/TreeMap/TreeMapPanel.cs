/*
 * Realizes one container for every item in the owner's source list, asks a tree-map layout
 * algorithm for one rectangle per container from their Value weights, measures each container at
 * its rectangle's size, and arranges each container in the rectangle itself. Measure does all of
 * the work: it generates the containers, drops children outside the item range and rebuilds
 * LookupTable. Arrange only reads that table, so it depends on an earlier measure with a finite
 * size. The algorithm is found lazily by walking up the visual tree and is then cached; changing
 * the attached property clears the cache in descendant panels. Remove and Reset notifications from
 * the generator prune or clear the children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the panel which is responsible for item measurement and arrange within its bounds.
    /// </summary>
    public sealed class TreeMapPanel : VirtualizingPanel
    {
        /// <summary>
        /// Identifies the LayoutAlgorithm DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty LayoutAlgorithmProperty =
            DependencyProperty.RegisterAttached("LayoutAlgorithm", typeof(TreeMapAlgorithm), typeof(TreeMapPanel), new PropertyMetadata(OnLayoutAlgorithmChanged));

        /// <summary>
        /// Cached algorithm; null means it is resolved again on the next LayoutAlgorithm read,
        /// which is how OnLayoutAlgorithmChanged forces a fresh lookup.
        /// </summary>
        private TreeMapAlgorithm algorithm;
        /// <summary>
        /// Found once on first access and never reset afterwards.
        /// </summary>
        private ItemsControl itemsOwner;

        private TreeMapAlgorithm LayoutAlgorithm
        {
            get
            {
                if (this.algorithm == null)
                {
                    this.algorithm = this.GetParentLayoutAlgorithm();
                }

                return this.algorithm;
            }
        }

        private ItemsControl ItemsOwner
        {
            get
            {
                if (this.itemsOwner == null)
                {
                    this.itemsOwner = ItemsControl.GetItemsOwner(this);
                }

                return this.itemsOwner;
            }
        }
        
        /// <summary>
        /// Only an IList source or a QueryableCollectionView's internal list is returned; for any
        /// other source this yields null, and VirtualizeChildren then realizes no containers.
        /// </summary>
        private IList Items
        {
            get
            {
                if (this.ItemsOwner == null)
                {
                    return null;
                }

                if (this.ItemsOwner.ItemsSource is IList)
                {
                    return this.ItemsOwner.ItemsSource as IList;
                }

                if (this.ItemsOwner.ItemsSource is QueryableCollectionView)
                {
                    return (this.ItemsOwner.ItemsSource as QueryableCollectionView).InternalList;
                }

                return null;
            }
        }

        /// <summary>
        /// Holds one Rect per child in Children order, so entry i belongs to Children[i]; it is
        /// rebuilt on each effective measure and only read during arrange.
        /// </summary>
        private IList<Rect> LookupTable { get; set; }

        /// <summary>
        /// Gets the algorithm which is used to calculate the Rect of all <see cref="RadTreeMapItem"/>s.
        /// </summary>
        public static TreeMapAlgorithm GetLayoutAlgorithm(DependencyObject obj)
        {
            return (TreeMapAlgorithm)obj.GetValue(LayoutAlgorithmProperty);
        }

        /// <summary>
        /// Sets the algorithm which is used to calculate the Rect of all <see cref="RadTreeMapItem"/>s.
        /// </summary>
        public static void SetLayoutAlgorithm(DependencyObject obj, TreeMapAlgorithm value)
        {
            obj.SetValue(LayoutAlgorithmProperty, value);
        }

        /// <summary>
        /// Measures the elements to be laid out based on the specified available space.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // When calling the Measure method of the TreeMap item that is added in the TreeMapPanel the value of the availableSize is Infinity, hanging the Measure method
            // i.e. the overload of the MeasureOverride in the RadTreeMapItem will not be called
            if (this.LayoutAlgorithm == null || double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height))
            {
                // With no algorithm or an unbounded size, children are neither realized nor
                // measured.
                return base.MeasureOverride(availableSize);
            }

            // Containers must be realized first so the weights passed to the algorithm come from
            // the current set of children.
            VirtualizeChildren();
            this.CalculateRectangles(availableSize);

            for (int i = 0; i < this.Children.Count; i++)
            {
                // Every child is expected to be a RadTreeMapItem; any other element becomes null
                // here and Measure fails.
                RadTreeMapItem child = this.Children[i] as RadTreeMapItem;
                // Only the width and height of the child's rectangle constrain it here; its offset
                // is applied during arrange.
                child.Measure(this.GetItemSize(i));
            }

            // The base result is returned, so the panel does not report the union of its
            // rectangles as its desired size.
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Arranges the elements within their final view port.
        /// </summary>
        /// <param name="finalSize">The final size.</param>
        /// <returns>
        /// Size the panel uses as its final view-port for its content.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arrange is skipped when measure has not produced rectangles, for example after an
            // infinite measure size or when there are no children.
            if (this.LayoutAlgorithm == null || this.Children.Count == 0
                || double.IsInfinity(finalSize.Width) || double.IsInfinity(finalSize.Height)
                || this.LookupTable == null || this.LookupTable.Count == 0)
            {
                return base.ArrangeOverride(finalSize);
            }

            for (int i = 0; i < this.Children.Count; i++)
            {
                RadTreeMapItem child = this.Children[i] as RadTreeMapItem;
                // The full rectangle, offset included, positions the child, unlike measure, which
                // used only its size.
                child.Arrange(this.GetItemRect(i));
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked when the <see cref="P:System.Windows.Controls.ItemContainerGenerator"/> for this <see cref="T:System.Windows.Controls.VirtualizingPanel"/> indicates that items in its associated <see cref="T:System.Windows.Controls.ItemCollection"/> have changed.
        /// </summary>
        /// <param name="sender">The source of the event, typically a <see cref="T:System.Windows.Controls.VirtualizingPanel"/>.</param>
        /// <param name="args">The event data.</param>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Only removals and resets are handled here; added items get containers the next time
            // measure runs VirtualizeChildren.
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    this.RemoveChildRange(args.Position, args.ItemUICount);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    this.ClearChildren();
                    break;
            }
        }

        private static void OnLayoutAlgorithmChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as FrameworkElement;
            // Each descendant panel drops its cached algorithm so that its next LayoutAlgorithm
            // read walks up the tree again and picks up the new value.
            IEnumerable<TreeMapPanel> panels = item.ChildrenOfType<TreeMapPanel>();
            foreach (var panel in panels)
            {
                panel.algorithm = null;
                panel.InvalidateMeasure();
            }

            // The element carrying the property is re-measured as well as the panels below it.
            item.InvalidateMeasure();
        }

        private void CalculateRectangles(Size availableSize)
        {
            // The weights keep Children order, which is what lets LookupTable be indexed by child
            // index.
            IEnumerable<double> weights = this.Children.Cast<RadTreeMapItem>().Select(child => child.Value);
            this.LookupTable = this.LayoutAlgorithm.CalculateRectangles(weights, availableSize);
        }

        private Size GetItemSize(int index)
        {
            Rect size = this.LookupTable[index];
            return new Size(size.Width, size.Height);
        }

        private Rect GetItemRect(int index)
        {
            Rect rect = this.LookupTable[index];
            return rect;
        }

        private TreeMapAlgorithm GetParentLayoutAlgorithm()
        {
            // The walk starts at this panel itself. The first panel with a cached algorithm wins,
            // otherwise the first element with a locally set attached value; for example, a nested
            // panel inside an item reuses the outer panel's cached algorithm.
            for (DependencyObject parent = this; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is TreeMapPanel && (parent as TreeMapPanel).algorithm != null)
                {
                    return (parent as TreeMapPanel).algorithm;
                }

                if (parent.IsLocalValueSet(TreeMapPanel.LayoutAlgorithmProperty))
                {
                    return (TreeMapAlgorithm)parent.GetValue(TreeMapPanel.LayoutAlgorithmProperty);
                }
            }

            // With nothing found, a new SliceDiceAlgorithm is returned; the getter caches it, so
            // each panel creates at most one such default until its cache is cleared.
            return new SliceDiceAlgorithm();
        }

        [Conditional("DEBUG")]
        private void VerifyRealizedChild(UIElement child, int childIndex)
        {
            Debug.Assert(this.InternalChildren[childIndex] == child);
        }

        private void VirtualizeChildren()
        {
            if (this.Items == null || this.Items.Count == 0)
            {
                return;
            }

            // The whole item range is realized, so every item gets a container regardless of the
            // visible area.
            int startIndex = 0;
            int endIndex = this.Items.Count - 1;

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;

            GeneratorPosition startPos = generator.GeneratorPositionFromIndex(startIndex);
            // In WPF, an offset of 0 points at an already realized container at Index, while a
            // nonzero offset lies after the realized child at Index, so the insertion point moves
            // to Index + 1.
            int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

            // Disposing the returned object ends the generation batch; passing true allows
            // generation to start at an item that is already realized.
            using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                UIElement child;
                bool newlyRealized;

                for (int i = startIndex; i <= endIndex; i++, childIndex++)
                {
                    child = generator.GenerateNext(out newlyRealized) as UIElement;

                    // New containers are added or inserted at childIndex so that the children stay
                    // in item order.
                    if (newlyRealized)
                    {
                        if (childIndex >= children.Count)
                        {
                            this.AddInternalChild(child);
                        }
                        else
                        {
                            this.InsertInternalChild(childIndex, child);
                        }

                        generator.PrepareItemContainer(child);
                    }
                    else if (!this.InternalChildren.Contains(child))
                    {
                        // A container the generator already holds but that is missing from the
                        // children, for example after the children were cleared, is put back at
                        // its position and prepared again.
                        this.InsertInternalChild(childIndex, child);
                        generator.PrepareItemContainer(child);
                    }
                }
            }

            // Children whose items fall outside the generated range are discarded afterwards.
            this.CleanUp(startIndex, endIndex);
        }

        private void CleanUp(int startIndex, int endIndex)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;

            // Iterating backwards keeps the indices of the children not yet visited valid while
            // entries are removed.
            for (int childIndex = this.InternalChildren.Count - 1; childIndex >= 0; childIndex--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(childIndex, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);

                if (itemIndex < startIndex || itemIndex > endIndex)
                {
                    // The generator and the children collection are both trimmed so that their
                    // positions stay aligned.
                    generator.Remove(childGeneratorPos, 1);
                    this.RemoveInternalChildRange(childIndex, 1);
                }
            }
        }

        private void RemoveChildRange(GeneratorPosition position, int itemUICount)
        {
            // The same offset rule as in VirtualizeChildren converts the generator position into a
            // child index.
            int childIndex = position.Index;
            if (position.Offset > 0)
            {
                ++childIndex;
            }

            // Positions past the last child remove nothing, and a zero count is ignored.
            if (childIndex < this.InternalChildren.Count)
            {
                int range = itemUICount;
                if (range > 0)
                {
                    this.RemoveInternalChildRange(childIndex, range);
                }
            }
        }

        private void ClearChildren()
        {
            if (this.InternalChildren != null && this.InternalChildren.Count > 0)
            {
                // The generator is reset before the children are cleared so neither keeps stale
                // containers; an empty panel skips both steps.
                ItemContainerGenerator.RemoveAll();
                this.InternalChildren.Clear();
            }
        }
    }
}
