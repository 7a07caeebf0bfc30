using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Represents a collection of TimelineAnnotation objects.
    /// </summary>
    public class TimelineAnnotationCollection : Collection<TimelineAnnotation>
    {
        private RadTimeline timeline;

        /// <summary>
        /// Every change to the collection is reported to this timeline, so it must not be null.
        /// </summary>
        internal TimelineAnnotationCollection(RadTimeline control)
        {
            timeline = control;
        }

        internal bool IsReadOnly { get; set; }

        /// <summary>
        /// Inserts an element into the Collection{T} at the specified index.
        /// </summary>
        /// <param name="index">The index at which item should be inserted.</param>
        /// <param name="item">The annotation object to insert. Value can be null.</param>
        protected override void InsertItem(int index, TimelineAnnotation item)
        {
            // The read-only check comes first, so a blocked insert changes nothing and notifies
            // nothing.
            if (this.IsReadOnly)
            {
                throw new System.NotSupportedException("The Annotations collection is read-only.");
            }

            // Null items are silently dropped, so the collection never holds null through Add or
            // Insert.
            if (item == null)
            {
                return;
            }

            base.InsertItem(index, item);
            // The timeline is told only after the item is in the collection, so its handler sees
            // the new state.
            timeline.OnAnnotationAdded(item);
        }

        /// <summary>
        /// Removes the System.Collections.ObjectModel.Collection{T} at the specified index.
        /// </summary>
        /// <param name="index">The item at which item should be removed.</param>
        protected override void RemoveItem(int index)
        {
            if (this.IsReadOnly)
            {
                throw new System.NotSupportedException("The Annotations collection is read-only.");
            }

            // The item is read before removal, because afterwards the index points at a different
            // element or is out of range.
            TimelineAnnotation oldItem = this[index];
            base.RemoveItem(index);

            timeline.OnAnnotationRemoved(oldItem);
        }

        /// <summary>
        /// Removes all elements from the System.Collections.ObjectModel.Collection{T} .
        /// </summary>
        protected override void ClearItems()
        {
            if (this.IsReadOnly)
            {
                throw new System.NotSupportedException("The Annotations collection is read-only.");
            }

            // A snapshot is taken first, because base.ClearItems empties Items before the timeline
            // hears about each removed annotation.
            TimelineAnnotation[] oldItems = new TimelineAnnotation[this.Items.Count];
            this.Items.CopyTo(oldItems, 0);

            base.ClearItems();

            foreach (var oldItem in oldItems)
            {
                timeline.OnAnnotationRemoved(oldItem);
            }
        }

        /// <summary>
        /// Replace the element at the specified index.
        /// </summary>
        /// <param name="index">The index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index. Value can be null.</param>
        protected override void SetItem(int index, TimelineAnnotation item)
        {
            if (this.IsReadOnly)
            {
                throw new System.NotSupportedException("The Annotations collection is read-only.");
            }

            TimelineAnnotation oldItem = this[index];
            // Unlike InsertItem, a null item is stored here, and the timeline is told about the
            // null in OnAnnotationAdded.
            base.SetItem(index, item);

            // Removal is reported before addition, so the timeline never sees old and new items at
            // the same index at once.
            timeline.OnAnnotationRemoved(oldItem);
            timeline.OnAnnotationAdded(item);
        }
    }
}
