/*
 * Chooses which interval descriptor drives the items and which drives the groups, plus the label
 * formatter for each, from measured label widths at the current PixelsPerTick. Any change to the
 * descriptor collection rebuilds a lookup list with one measurement group per descriptor, sorted
 * by interval code. That list is handed to IntervalFormatsToMeasure, and view selection waits
 * until the container reports the groups measured. Selection then picks views first and labels
 * second. It raises ViewChanged when the chosen descriptors or spans change, and maps labels onto
 * periods later through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Threading;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TimeBar
{
    internal sealed class ViewManager : DispatcherObject
    {
        #region Constants and Fields

        private IntervalDescriptor currentGroupIntervalDescriptor;
        private IntervalDescriptor currentItemIntervalDescriptor;

        /// <summary>
        /// Formatters last applied to each descriptor's periods; null means none applied, so any
        /// found formatter counts as new.
        /// </summary>
        private Func<DateTime, string> currentGroupLabelFormatter;
        private Func<DateTime, string> currentItemLabelFormatter;

        /// <summary>
        /// Holds measurement groups still waiting to be measured; while it is non-empty,
        /// RefreshView does nothing.
        /// </summary>
        private ObservableLabelMeasurementContainer intervalFormatsToMeasure;
        private ObservableItemCollection<IntervalDescriptor> intervals;
        /// <summary>
        /// Replaced, not cleared, by UpdateLookupList; its order by interval code is the order in
        /// which views are searched.
        /// </summary>
        private List<IntervalFormatMeasurements> lookupList;
        private double pixelsPerTick;

        /// <summary>
        /// Span in effect at the last ViewChanged, so a span change on an unchanged descriptor
        /// still counts as a view change; starts at 1.
        /// </summary>
        private int currentItemIntervalSpan = 1;
        private int currentGroupIntervalSpan = 1;

        #endregion

        #region Static Methods

        /// <summary>
        /// Selectors choosing which measured width a search compares against: GroupSize for groups,
        /// ItemSize for items.
        /// </summary>
        private static readonly Func<IntervalFormatMeasurement, double> GroupSizeSelector
            = (row) => row.GroupSize;

        private static readonly Func<IntervalFormatMeasurement, double> ItemSizeSelector
            = (row) => row.ItemSize;

        #endregion

        #region Constructors and Destructors

        public ViewManager(ObservableItemCollection<IntervalDescriptor> intervals) {
            if (intervals == null) {
                throw new ArgumentNullException("intervals");
            }

            this.lookupList = new List<IntervalFormatMeasurements>();
            this.intervals = intervals;

            this.intervalFormatsToMeasure = new ObservableLabelMeasurementContainer();
            this.IntervalFormatsToMeasure.LabelMeasurementGroupMeasured += this.OnLabelMeasurementGroupMeasured;

            this.IntervalDescriptors.CollectionChanged += this.OnIntervalsCollectionChanged;
            this.IntervalDescriptors.ItemChanged += this.OnIntervalsItemChanged;

            // With a non-empty initial collection the lookup list is built and queued for
            // measurement at once; otherwise it stays empty until the collection changes.
            if (this.intervals.Count > 0) {
                this.UpdateLookupList();
            }
        }

        #endregion

        #region Public Events

        internal event EventHandler ViewChanged;

        internal event EventHandler RequestViewChange;

        #endregion

        #region Properties

        public IntervalDescriptor CurrentGroupDescriptor {
            get { 
                return this.currentGroupIntervalDescriptor;
            }
            private set {
                this.currentGroupIntervalDescriptor = value;
                // Dropping the formatter makes SetLabels treat the next best formatter as new and
                // remap labels for the new descriptor.
                this.CurrentGroupLabelFormatter = null;
            }
        }
        public IntervalDescriptor CurrentItemDescriptor {
            get { 
                return this.currentItemIntervalDescriptor;
            }
            private set {
                this.currentItemIntervalDescriptor = value;
                this.currentItemLabelFormatter = null;
            }
        }
        internal ObservableItemCollection<IntervalDescriptor> IntervalDescriptors {
            get {
                return this.intervals;
            }
        }
        internal ObservableLabelMeasurementContainer IntervalFormatsToMeasure {
            get {
                return this.intervalFormatsToMeasure;
            }
        }

        internal double PixelsPerTick {
            get {
                return this.pixelsPerTick;
            }
            set {
                // Exact equality check: any different value, however small, triggers RefreshView.
                if (this.pixelsPerTick == value) {
                    return;
                }

                this.pixelsPerTick = value;
                this.OnPixelsPerTickChanged();
            }
        }

        private Func<DateTime, string> CurrentGroupLabelFormatter {
            get {
                return this.currentGroupLabelFormatter;
            }
            set {
                this.currentGroupLabelFormatter = value;
            }
        }

        private Func<DateTime, string> CurrentItemLabelFormatter {
            get {
                return this.currentItemLabelFormatter;
            }
            set {
                this.currentItemLabelFormatter = value;
            }
        }
        private IList<IntervalFormatMeasurements> LookupList {
            get {
                return this.lookupList;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears both descriptors and their cached formatters without raising ViewChanged; the
        /// recorded spans are kept.
        /// </summary>
        internal void ClearCurrentDescriptors() {
            this.CurrentItemDescriptor = null;
            this.CurrentGroupDescriptor = null;
        }

        internal void RefreshView() {
            // While label groups await measurement their widths may still be NaN; the measured
            // callback runs the same two steps afterwards.
            if (this.IntervalFormatsToMeasure.Count > 0) {
                return;
            }

            this.DetermineBestView();
            // Labels depend on the descriptors and spans chosen by DetermineBestView, so that must
            // run first.
            this.DetermineBestLabels();
        }

        /// <summary>
        /// Recomputes nothing itself; it only raises RequestViewChange.
        /// </summary>
        internal void RequestRefreshView() {
            this.OnRequestViewChange();
        }

        private static IntervalDescriptor FindGreatestIntervalView(IEnumerable<IntervalFormatMeasurements> measurementsCollection) {
            IntervalDescriptor bestItemView = null;

            // Takes the first group in lookup order, the lowest interval code, and forces its
            // largest interval span as the fallback view.
            var bestMeasurements = measurementsCollection.FirstOrDefault();
            if (bestMeasurements != null) {
                bestItemView = bestMeasurements.IntervalDescriptor;

                // Periods are rebuilt only when the span changes or no periods exist yet.
                if (bestItemView.Interval.CurrentIntervalSpan != bestItemView.Interval.IntervalSpans.Max(item => item) || 
                    bestItemView.Periods == null || bestItemView.Periods.Count() == 0) {
                    bestItemView.Interval.CurrentIntervalSpan = bestItemView.Interval.IntervalSpans.Max(item => item);
                    bestItemView.UpdatePeriods();
                }
            }

            return bestItemView;
        }
        private double CalculateSize(TimeSpan interval) {
            return interval.Ticks * this.PixelsPerTick;
        }

        private void DetermineBestLabels() {
            this.SetLabels(this.CurrentItemDescriptor, ref this.currentItemLabelFormatter, ItemSizeSelector);
            this.SetLabels(this.CurrentGroupDescriptor, ref this.currentGroupLabelFormatter, GroupSizeSelector);
        }

        private void DetermineBestView() {
            IntervalDescriptor bestGroupView = null;
            IntervalDescriptor bestItemView = this.FindBestIntervalView(this.LookupList, ItemSizeSelector);

            if (bestItemView != null) {
                // Groups are searched only among descriptors before the item descriptor in lookup
                // order, so the group view never comes from the item descriptor or a later one.
                var groupMeasurements = this.LookupList.TakeWhile(view => view.IntervalDescriptor != bestItemView);
                bestGroupView = this.FindBestIntervalView(groupMeasurements, GroupSizeSelector);
            }
            else if (this.PixelsPerTick > 0) {
                bestItemView = FindGreatestIntervalView(this.LookupList);
            }

            // A change means a different descriptor, or the same descriptor with a span that
            // differs from the one recorded at the last change.
            var itemIntervalViewChanged = (this.CurrentItemDescriptor != bestItemView);
            if (!itemIntervalViewChanged && bestItemView != null) {
                itemIntervalViewChanged = (this.currentItemIntervalSpan != bestItemView.Interval.CurrentIntervalSpan);
            }

            var groupIntervalViewChanged = (this.CurrentGroupDescriptor != bestGroupView);
            if (!groupIntervalViewChanged && bestGroupView != null) {
                groupIntervalViewChanged = (this.currentGroupIntervalSpan != bestGroupView.Interval.CurrentIntervalSpan);
            }

            // Both descriptors are replaced together and ViewChanged fires once, even when only
            // one of them changed.
            if (itemIntervalViewChanged || groupIntervalViewChanged) {
                this.CurrentItemDescriptor = bestItemView;
                this.CurrentGroupDescriptor = bestGroupView;

                if (bestItemView != null) {
                    // A recorded span keeps its previous value when the new view is null.
                    this.currentItemIntervalSpan = bestItemView.Interval.CurrentIntervalSpan;
                }

                if (bestGroupView != null) {
                    this.currentGroupIntervalSpan = bestGroupView.Interval.CurrentIntervalSpan;
                }

                this.OnViewChanged();
            }
        }
        /// <summary>
        /// Walks descriptors in lookup order and, within each, its spans in list order. It keeps
        /// the last (descriptor, span) pair where some label format fits in the pixel width of
        /// MinimumPeriodLength times span, and stops at the first pair where none fits. E.g. with a
        /// 30-pixel unit box and label widths 40 and 25, span 1 (box 30) fits the 25 label and span
        /// 2 (box 60) fits too, so the walk goes on.
        /// </summary>
        private IntervalDescriptor FindBestIntervalView(IEnumerable<IntervalFormatMeasurements> measurementsCollection, Func<IntervalFormatMeasurement, double> selector) {
            IntervalDescriptor bestItemView = null;
            int bestIntervalSpan = 1;

            foreach (IntervalFormatMeasurements measurement in measurementsCollection) {
                IntervalBase interval = measurement.IntervalDescriptor.Interval;

                TimeSpan minimumPeriodLength = interval.MinimumPeriodLength;
                bool shouldContinue = false;

                for (int index = 0; index < interval.IntervalSpans.Count; index++) {
                    var span = interval.IntervalSpans[index];
                    var minBox = this.CalculateSize(new TimeSpan(minimumPeriodLength.Ticks * span));

                    if (span == 1) {
                        // Span 1 uses the plain formatter rows, larger spans the interval-span
                        // rows; an unmeasured NaN width never satisfies minBox > width, so it
                        // never counts as fitting.
                        shouldContinue = measurement.Rows.Any(row => minBox > selector(row));
                    }
                    else {
                        shouldContinue = measurement.IntervalSpanRows.Any(row => minBox > selector(row));
                    }

                    if (!shouldContinue) {
                        break;
                    }

                    bestIntervalSpan = span;
                    bestItemView = measurement.IntervalDescriptor;
                }

                // Leaving the inner loop without a fit ends the whole search and keeps the
                // previously found pair.
                if (!shouldContinue) {
                    break;
                }
            }

            if (bestItemView != null) {
                // The chosen descriptor is changed in place: its CurrentIntervalSpan is set and
                // its periods rebuilt before DetermineBestView compares it with the recorded span.
                if (bestItemView.Interval.CurrentIntervalSpan != bestIntervalSpan || 
                    bestItemView.Periods == null || bestItemView.Periods.Count() == 0) {
                    bestItemView.Interval.CurrentIntervalSpan = bestIntervalSpan;
                    bestItemView.UpdatePeriods();
                }
            }

            return bestItemView;
        }

        private Func<DateTime, string> FindBestLabelFormatter(IntervalFormatMeasurements intervalFormatMeasurements, Func<IntervalFormatMeasurement, double> selector) {
            Func<DateTime, string> formatter = null;
            int i = 0;

            IntervalBase interval = intervalFormatMeasurements.IntervalDescriptor.Interval;

            // Width of one period at the current span, e.g. a one-day minimum length at 20 pixels
            // per day and span 3 gives 60.
            var minBox = this.CalculateSize(new TimeSpan(interval.MinimumPeriodLength.Ticks * interval.CurrentIntervalSpan));
            var rows = interval.CurrentIntervalSpan == 1 ? intervalFormatMeasurements.Rows : intervalFormatMeasurements.IntervalSpanRows;
            var formatterCollection = interval.CurrentIntervalSpan == 1 ? interval.ActualFormatters : interval.ActualIntervalSpanFormatters;

            // Picks the first row whose width fits, inclusively, unlike the strict test in
            // FindBestIntervalView; i counts rows seen so far and indexes the formatter list of
            // the same kind.
            foreach (IntervalFormatMeasurement measurement in rows) {
                var labelSize = selector(measurement);
                if (minBox >= labelSize) {
                    formatter = formatterCollection[i];
                    break;
                }

                i++;
            }

            // When no label fits, the last formatter is used.
            if (formatter == null) {
                formatter = formatterCollection.Last();
            }

            return formatter;
        }

        /// <summary>
        /// Any collection or item change rebuilds the whole lookup list and queues it for
        /// measurement.
        /// </summary>
        private void OnIntervalsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.UpdateLookupList();
        }

        private void OnIntervalsItemChanged(object sender, ItemChangedEventArgs e) {
            this.UpdateLookupList();
        }

        private void OnLabelMeasurementGroupMeasured(object sender, EventArgs e) {
            // Clearing the container is what lets later RefreshView calls run again.
            this.IntervalFormatsToMeasure.Clear();
            this.OnStringsMeasured();
        }

        private void OnPixelsPerTickChanged() {
            this.RefreshView();
        }

        private void OnStringsMeasured() {
            // Cleared so labels are remapped with the fresh measurements even if the chosen
            // formatter is unchanged.
            this.CurrentItemLabelFormatter = null;
            this.CurrentGroupLabelFormatter = null;

            this.DetermineBestView();
            this.DetermineBestLabels();
        }

        private void OnViewChanged() {
            if (this.ViewChanged != null) {
                this.ViewChanged(this, new EventArgs());
            }
        }

        private void OnRequestViewChange() {
            if (this.RequestViewChange != null) {
                this.RequestViewChange(this, new EventArgs());
            }
        }

        private void SetLabels(IntervalDescriptor intervalDescriptor, ref Func<DateTime, string> currentFormatter, Func<IntervalFormatMeasurement, double> selector) {
            if (intervalDescriptor == null) {
                return;
            }

            var intervalFormatMeasurements = 
                this.LookupList.SingleOrDefault(item => item.IntervalDescriptor == intervalDescriptor);
            
            var bestlabelFormatter = this.FindBestLabelFormatter(intervalFormatMeasurements, selector);
            // Labels are remapped only when the formatter changes; the new formatter is stored
            // even if the descriptor has no periods.
            if (currentFormatter != bestlabelFormatter) {
                currentFormatter = bestlabelFormatter;

                if (bestlabelFormatter != null && intervalDescriptor.Periods != null) {
                    // Mapping is queued on the dispatcher, so labels are applied after this call
                    // returns, with the descriptor and formatter captured now.
                    Dispatcher.BeginInvoke(new Action(() => LabelMapper.MapLabels(intervalDescriptor.Periods, bestlabelFormatter)));
                }
            }
        }

        private void UpdateLookupList() {
            this.lookupList = new List<IntervalFormatMeasurements>();
            this.lookupList.AddRange(
                from intervalDescriptor in this.IntervalDescriptors
                select new IntervalFormatMeasurements(intervalDescriptor));

            // Sorted by IntervalFormatMeasurements.CompareTo, which compares interval codes.
            this.lookupList.Sort();

            // A non-empty list replaces all pending measurement groups; an empty one clears both
            // views and raises ViewChanged at once, with no measurement.
            if (this.lookupList.Count > 0) {
                this.IntervalFormatsToMeasure.Clear();
                this.IntervalFormatsToMeasure.AddRange(this.LookupList.Cast<ILabelMeasurementGroup>());
            }
            else {
                this.CurrentGroupDescriptor = null;
                this.CurrentItemDescriptor = null;
                this.OnViewChanged();
            }
        }

        #endregion

        /// <summary>
        /// One label format of one descriptor; both widths start as NaN, meaning not measured, and
        /// are written from outside once measured.
        /// </summary>
        private class IntervalFormatMeasurement : IComparable<IntervalFormatMeasurement>, ILabelMeasurement, INeedsMeasurement {
            private int index;
            private IntervalDescriptor intervalDescriptor;

            private double groupSize = Double.NaN;
            private double itemSize = Double.NaN;

            public IntervalFormatMeasurement(int index, IntervalDescriptor intervalDescriptor) {
                this.index = index;
                this.intervalDescriptor = intervalDescriptor;
            }

            public double GroupSize {
                get {
                    return this.groupSize;
                }
                set {
                    this.groupSize = value;
                }
            }

            public int Index {
                get {
                    return this.index;
                }
            }

            public IntervalDescriptor IntervalDescriptor {
                get {
                    return this.intervalDescriptor;
                }
            }

            public double ItemSize {
                get {
                    return this.itemSize;
                }
                set {
                    this.itemSize = value;
                }
            }

            /// <summary>
            /// Pending until both widths have been set.
            /// </summary>
            public bool NeedsMeasurement {
                get {
                    return Double.IsNaN(this.ItemSize) || Double.IsNaN(this.GroupSize);
                }
            }

            public int CompareTo(IntervalFormatMeasurement other) {
                // The ordering key combines the interval code with the formatter index.
                return (this.IntervalDescriptor.Interval.Code + this.Index).CompareTo(other.IntervalDescriptor.Interval.Code + other.Index);
            }
        }

        /// <summary>
        /// All label formats of one descriptor in two sets, Rows for span 1 and IntervalSpanRows
        /// for larger spans, each with one entry per formatter in the matching list.
        /// </summary>
        private class IntervalFormatMeasurements : IComparable<IntervalFormatMeasurements>, ILabelMeasurementGroup, INeedsMeasurement {

            private IntervalDescriptor intervalDescriptor;

            private List<IntervalFormatMeasurement> rows;
            private List<IntervalFormatMeasurement> intervalSpanRows;

            public IntervalFormatMeasurements(IntervalDescriptor intervalDescriptor) {
                this.intervalDescriptor = intervalDescriptor;
                var interval = intervalDescriptor.Interval;

                this.rows = new List<IntervalFormatMeasurement>();
                this.rows.AddRange(
                    from row in interval.ActualFormatters
                    select new IntervalFormatMeasurement(interval.ActualFormatters.IndexOf(row), intervalDescriptor));

                this.rows.Sort();

                this.intervalSpanRows = new List<IntervalFormatMeasurement>();
                this.intervalSpanRows.AddRange(
                    from row in interval.ActualIntervalSpanFormatters
                    select new IntervalFormatMeasurement(interval.ActualIntervalSpanFormatters.IndexOf(row), intervalDescriptor));

                this.intervalSpanRows.Sort();
            }

            public IEnumerable<ILabelMeasurement> LabelMeasurements {
                get {
                    return this.Rows.Cast<ILabelMeasurement>();
                }
            }

            public IEnumerable<ILabelMeasurement> IntervalSpanLabelMeasurements {
                get {
                    return this.IntervalSpanRows.Cast<ILabelMeasurement>();
                }
            }

            public IntervalDescriptor IntervalDescriptor {
                get {
                    return intervalDescriptor;
                }
            }

            public bool NeedsMeasurement {
                get {
                    // The group needs measurement while any row in either set still has a NaN
                    // width.
                    return this.LabelMeasurements.Any(row => row.NeedsMeasurement) ||
                        this.IntervalSpanLabelMeasurements.Any(row => row.NeedsMeasurement);
                }
            }

            public IEnumerable<IntervalFormatMeasurement> Rows {
                get {
                    return this.rows;
                }
            }

            public IEnumerable<IntervalFormatMeasurement> IntervalSpanRows {
                get {
                    return this.intervalSpanRows;
                }
            }

            public int CompareTo(IntervalFormatMeasurements other) {
                // Orders groups by interval code, which is the order in which views are searched.
                return this.IntervalDescriptor.Interval.Code.CompareTo(other.IntervalDescriptor.Interval.Code);
            }

            /// <summary>
            /// Both tables come from the interval itself, one per formatter list, matching Rows and
            /// IntervalSpanRows.
            /// </summary>
            public string[,] CreateStringMeasurementTable() {
                IntervalBase interval = this.IntervalDescriptor.Interval;
                return interval.CreateStringMeasurementTable(interval.ActualFormatters);
            }

            public string[,] CreateIntervalSpanStringMeasurementTable() {
                IntervalBase interval = this.IntervalDescriptor.Interval;
                return interval.CreateStringMeasurementTable(interval.ActualIntervalSpanFormatters);
            }
        }
    }
}
