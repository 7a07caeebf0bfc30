/*
 * Keeps a list of label measurement groups and reports two stages through events.
 * LabelMeasurementGroupAdded fires after each AddRange, and LabelMeasurementGroupMeasured fires
 * when Update finds that no group still needs measurement. Callers add groups, measure them, then
 * call Update to learn whether all are done; Clear empties the list without raising either event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls.TimeBar
{
    internal class ObservableLabelMeasurementContainer : IEnumerable<ILabelMeasurementGroup>
    {
        private List<ILabelMeasurementGroup> data = new List<ILabelMeasurementGroup>();

        public event EventHandler LabelMeasurementGroupAdded;
        
        public event EventHandler LabelMeasurementGroupMeasured;

        public int Count
        {
            get
            {
                return this.data.Count;
            }
        }

        /// <summary>
        /// Adds the label measurement groups to the collection
        /// </summary>
        /// <param name="collection">The items to add.</param>
        public void AddRange(IEnumerable<ILabelMeasurementGroup> collection)
        {
            this.data.AddRange(collection);
            // Raised once per call, after the items are appended, even when the collection is
            // empty, so handlers already see the new groups.
            this.OnLabelMeasurementGroupAdded();
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            this.data.Clear();
        }

        #region IEnumerable<ILabelMeasurementGroup> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<ILabelMeasurementGroup> GetEnumerator()
        {
            // Enumerates the live list, so adding or clearing while enumerating makes the List
            // enumerator throw.
            return this.data.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.data.GetEnumerator();
        }

        #endregion
        
        public void Update()
        {
            // All returns true for an empty list, so an empty container still raises
            // LabelMeasurementGroupMeasured; a single group still needing measurement suppresses
            // it.
            if (this.All(intervalFormat => !intervalFormat.NeedsMeasurement))
            {
                this.OnLabelMeasurementGroupMeasured();
            }
        }

        private void OnLabelMeasurementGroupAdded()
        {
            if (this.LabelMeasurementGroupAdded != null)
            {
                this.LabelMeasurementGroupAdded(this, EventArgs.Empty);
            }
        }

        private void OnLabelMeasurementGroupMeasured()
        {
            if (this.LabelMeasurementGroupMeasured != null)
            {
                this.LabelMeasurementGroupMeasured(this, EventArgs.Empty);
            }
        }
    }
}
