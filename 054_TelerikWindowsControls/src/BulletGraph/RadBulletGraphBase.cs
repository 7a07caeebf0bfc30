/*
 * Base for bullet graph controls. It keeps the graph's measures, qualitative ranges and range
 * settings as dependency properties, and from them it builds the AutoRange that the rest of the
 * control draws against. Changes to values, brushes, user Minimum/Maximum/Step, the control's
 * size, or the contents of the QualitativeRanges and AdditionalComparativeMeasures collections all
 * lead to ReCalculateRange. That method gathers the data extent, builds an AutoRange with the
 * interval count a derived class supplies, and stores it in Range. Storing Range fires
 * OnRangeChanged, which rebuilds the featured and projected measure objects and shows or clears
 * the zero indicator. The scalar comparative measure and the additional measures are merged into
 * MergedComparativeMeasures before each recalculation that depends on them, so the merged
 * collection must exist before any synchronisation runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Base abstract class for BulletGraph controls.
    /// </summary>
    public abstract class RadBulletGraphBase : Control
    {
        /// <summary>
        /// Name of the panel that ToggleAxis searches for to host the zero indicator.
        /// </summary>
        internal const string AxisPanelName = "PART_AxisPanel";

        /// <summary>
        /// Initializes a new instance of the <see cref="RadBulletGraphBase" /> class.
        /// </summary>
        protected RadBulletGraphBase()
        {
            TelerikLicense.Verify(this);
            // Each SetCurrentValue fires the matching change callback, so handler wiring and a
            // first range calculation happen here. MergedComparativeMeasures must be assigned
            // before AdditionalComparativeMeasures, because that callback calls
            // SynchronizeComparativeMeasures, which clears the merged collection and cannot do so
            // while it is still the default null. These calls already reach the abstract
            // CalculateIntervalCount before the derived constructor body has run, so overrides
            // must cope with that.
            this.SetCurrentValue(RadBulletGraphBase.QualitativeRangesProperty, new QualitativeRangeCollection());
            this.SetCurrentValue(RadBulletGraphBase.MergedComparativeMeasuresProperty, new ComparativeMeasuresCollection());
            this.SetCurrentValue(RadBulletGraphBase.AdditionalComparativeMeasuresProperty, new ComparativeMeasuresCollection());
            // Every size change re-runs ReCalculateRange, which gives CalculateIntervalCount a
            // chance to return a different count for the new size.
            this.SizeChanged += this.OnSizeChanged;
        }

        /// <summary>
        /// Gets or sets the additional comparative measures.
        /// </summary>
        [Description("Gets or sets the additional comparative measures")]
        [Category("Comparative Measures")]
        public ComparativeMeasuresCollection AdditionalComparativeMeasures
        {
            // Replacing this collection moves the CollectionChanged handler from the old instance
            // to the new one. A null value is tolerated and yields no additional measures.
            get { return (ComparativeMeasuresCollection)this.GetValue(RadBulletGraphBase.AdditionalComparativeMeasuresProperty); }
            set { this.SetValue(RadBulletGraphBase.AdditionalComparativeMeasuresProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the range is automatically calculated.
        /// </summary>
        [Description("Gets or sets a value indicating whether the range is automatically calculated")]
        [Category("Range")]
        public bool AutoRange
        {
            // No change callback is registered for AutoRange, so switching it only takes effect at
            // the next recalculation caused by another property, a collection change or a resize.
            // While it is false (the default), each non-NaN Minimum, Maximum and Step overrides
            // the computed range.
            get { return (bool)this.GetValue(RadBulletGraphBase.AutoRangeProperty); }
            set { this.SetValue(RadBulletGraphBase.AutoRangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the comparative measure.
        /// </summary>
        [Description("Gets or sets the comparative measure")]
        [Category("Comparative Measures")]
        public double ComparativeMeasure
        {
            // Defaults to NaN, which makes ComparativeMeasure.Create return null, so no base
            // measure is merged. Any change rebuilds MergedComparativeMeasures and recalculates
            // the range.
            get { return (double)this.GetValue(RadBulletGraphBase.ComparativeMeasureProperty); }
            set { this.SetValue(RadBulletGraphBase.ComparativeMeasureProperty, value); }
        }

        /// <summary>
        /// Gets or sets the comparative measure brush.
        /// </summary>
        [Description("Gets or sets the comparative measure brush")]
        [Category("Comparative Measures")]
        public Brush ComparativeMeasureBrush
        {
            // A null brush, which is the default, also suppresses the base comparative measure,
            // even when ComparativeMeasure holds a value.
            get { return (Brush)this.GetValue(RadBulletGraphBase.ComparativeMeasureBrushProperty); }
            set { this.SetValue(RadBulletGraphBase.ComparativeMeasureBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the comparative measure thickness.
        /// </summary>
        [Description("Gets or sets the comparative measure thickness")]
        [Category("Comparative Measures")]
        public double ComparativeMeasureThickness
        {
            // Defaults to 0 as a plain double. Only NaN suppresses the base measure, so a zero
            // thickness still produces one.
            get { return (double)this.GetValue(RadBulletGraphBase.ComparativeMeasureThicknessProperty); }
            set { this.SetValue(RadBulletGraphBase.ComparativeMeasureThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the featured measure.
        /// </summary>
        [Description("Gets or sets the featured measure")]
        [Category("Featured Measures")]
        public double FeaturedMeasure
        {
            // Defaults to NaN, which TryCreateDataRange skips, so an unset featured value does not
            // widen the range. A change rebuilds the featured objects, recalculates the range and
            // toggles the axis.
            get { return (double)this.GetValue(RadBulletGraphBase.FeaturedMeasureProperty); }
            set { this.SetValue(RadBulletGraphBase.FeaturedMeasureProperty, value); }
        }

        /// <summary>
        /// Gets or sets the featured measure brush.
        /// </summary>
        [Description("Gets or sets the featured measure brush")]
        [Category("Featured Measures")]
        public Brush FeaturedMeasureBrush
        {
            // Shares the featured-measure callback, so changing only the brush still runs a full
            // recalculation and axis toggle.
            get { return (Brush)this.GetValue(RadBulletGraphBase.FeaturedMeasureBrushProperty); }
            set { this.SetValue(RadBulletGraphBase.FeaturedMeasureBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        [Description("Gets or sets the maximum")]
        [Category("Range")]
        public double Maximum
        {
            // NaN, the default, means unset. A non-NaN value becomes AutoRange.UserMaxValue, but
            // only while AutoRange is false; any change recalculates the range.
            get { return (double)this.GetValue(RadBulletGraphBase.MaximumProperty); }
            set { this.SetValue(RadBulletGraphBase.MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        [Description("Gets or sets the minimum")]
        [Category("Range")]
        public double Minimum
        {
            // A non-NaN Minimum also turns off rounding of the minimum, so the lower bound is used
            // exactly as given.
            get { return (double)this.GetValue(RadBulletGraphBase.MinimumProperty); }
            set { this.SetValue(RadBulletGraphBase.MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the projected value.
        /// </summary>
        [Description("Gets or sets the projected value")]
        [Category("Featured Measures")]
        public double ProjectedValue
        {
            // Takes part in the data extent together with FeaturedMeasure; NaN, the default, is
            // ignored there.
            get { return (double)this.GetValue(RadBulletGraphBase.ProjectedValueProperty); }
            set { this.SetValue(RadBulletGraphBase.ProjectedValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the projected value brush.
        /// </summary>
        [Description("Gets or sets the projected value brush")]
        [Category("Featured Measures")]
        public Brush ProjectedValueBrush
        {
            // Combined with ProjectedValue and the current Range into ProjectedMeasureInternal.
            get { return (Brush)this.GetValue(RadBulletGraphBase.ProjectedValueBrushProperty); }
            set { this.SetValue(RadBulletGraphBase.ProjectedValueBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ranges.
        /// </summary>
        [Description("Gets or sets the ranges")]
        [Category("Qualitative Ranges")]
        public QualitativeRangeCollection QualitativeRanges
        {
            // Each item's Value contributes to the data extent. Adding, removing or editing items
            // recalculates the range, and replacing the collection rewires the CollectionChanged
            // handler.
            get { return (QualitativeRangeCollection)this.GetValue(RadBulletGraphBase.QualitativeRangesProperty); }
            set { this.SetValue(RadBulletGraphBase.QualitativeRangesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the QualityGoodBrush.
        /// </summary>
        [Description("Gets or sets the QualityGoodBrush")]
        public Brush QualityGoodBrush
        {
            // This and the other quality brushes have no change callback and are not read by the
            // range logic here.
            get { return (Brush)this.GetValue(RadBulletGraphBase.QualityGoodBrushProperty); }
            set { this.SetValue(RadBulletGraphBase.QualityGoodBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the QualityPoorBrush.
        /// </summary>
        [Description("Gets or sets the QualityPoorBrush")]
        public Brush QualityPoorBrush
        {
            get { return (Brush)this.GetValue(RadBulletGraphBase.QualityPoorBrushProperty); }
            set { this.SetValue(RadBulletGraphBase.QualityPoorBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the QualitySatisfactoryBrush.
        /// </summary>
        [Description("Gets or sets the QualitySatisfactoryBrush")]
        public Brush QualitySatisfactoryBrush
        {
            get { return (Brush)this.GetValue(RadBulletGraphBase.QualitySatisfactoryBrushProperty); }
            set { this.SetValue(RadBulletGraphBase.QualitySatisfactoryBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the quantitative scale visibility.
        /// </summary>
        [Description("Gets or sets the quantitative scale visibility")]
        [Category("Visibility")]
        public Visibility QuantitativeScaleVisibility
        {
            get { return (Visibility)this.GetValue(RadBulletGraphBase.QuantitativeScaleVisibilityProperty); }
            set { this.SetValue(RadBulletGraphBase.QuantitativeScaleVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        [Description("Gets or sets the step")]
        [Category("Range")]
        public double Step
        {
            // A non-NaN Step becomes AutoRange.UserStep while AutoRange is false.
            get { return (double)this.GetValue(RadBulletGraphBase.StepProperty); }
            set { this.SetValue(RadBulletGraphBase.StepProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text format string.
        /// </summary>
        [Description("Gets or sets the text format string")]
        [Category("Text")]
        public string TextFormatString
        {
            get { return (string)this.GetValue(RadBulletGraphBase.TextFormatStringProperty); }
            set { this.SetValue(RadBulletGraphBase.TextFormatStringProperty, value); }
        }

        /// <summary>
        /// Gets the comparative measures merged with ComparativeMeasure, ComparativeMeasureBrush, ComparativeMeasureThickness.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ComparativeMeasuresCollection MergedComparativeMeasures
        {
            // Rebuilt by SynchronizeComparativeMeasures: it is cleared, then filled with the base
            // measure first and each additional measure after it in order. CalculateDataRange
            // reads its values.
            get { return (ComparativeMeasuresCollection)this.GetValue(RadBulletGraphBase.MergedComparativeMeasuresProperty); }
            internal set { this.SetValue(RadBulletGraphBase.MergedComparativeMeasuresProperty, value); }
        }

        /// <summary>
        /// Gets the featured measure internal.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FeaturedMeasure FeaturedMeasureInternal
        {
            // Replaced by SynchronizeFeaturedMeasures whenever Range or any featured or projected
            // value or brush changes.
            get { return (FeaturedMeasure)this.GetValue(RadBulletGraphBase.FeaturedMeasureInternalProperty); }
            internal set { this.SetValue(RadBulletGraphBase.FeaturedMeasureInternalProperty, value); }
        }

        /// <summary>
        /// Gets the projected measure internal.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FeaturedMeasure ProjectedMeasureInternal
        {
            get { return (FeaturedMeasure)this.GetValue(RadBulletGraphBase.ProjectedMeasureInternalProperty); }
            internal set { this.SetValue(RadBulletGraphBase.ProjectedMeasureInternalProperty, value); }
        }

        /// <summary>
        /// Gets the range which is actually used.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AutoRange Range
        {
            // ReCalculateRange writes this only when the new AutoRange differs from the current
            // one, and each change raises OnRangeChanged. When there are no intervals or no data,
            // the previous value is kept.
            get { return (AutoRange)this.GetValue(RadBulletGraphBase.RangeProperty); }
            set { this.SetValue(RadBulletGraphBase.RangeProperty, value); }
        }

        /// <summary>
        /// Gets the orientation of the BulletGraph.
        /// </summary>
        /// <param name="obj">The DependencyObject whose Orientation is returned.</param>
        /// <returns>
        /// An Orientation type, which determines the Orientation of the BulletGraph.
        /// </returns>
        public static Orientation GetOrientation(DependencyObject obj)
        {
            // Orientation is registered as an inherited attached property. Descendants such as
            // ComparativeMeasure therefore read the graph's orientation from themselves. The
            // default is Horizontal.
            return (Orientation)obj.GetValue(RadBulletGraphBase.OrientationProperty);
        }

        /// <summary>
        /// Sets the Orientation property of a DependencyObject.
        /// </summary>
        /// <param name="obj">The DependencyObject for which to set the Orientation property.</param>
        /// <param name="value">An Orientation value to set on the DependencyObject.</param>
        public static void SetOrientation(DependencyObject obj, Orientation value)
        {
            obj.SetValue(RadBulletGraphBase.OrientationProperty, value);
        }

        /// <summary>
        /// Calculates the number of intervals of the range.
        /// </summary>
        /// <returns>The interval count.</returns>
        protected abstract int CalculateIntervalCount();

        /// <summary>
        /// Called when the range is changed.
        /// </summary>
        protected virtual void OnRangeChanged()
        {
            // Featured objects are created with the Range, so they are rebuilt after it changes.
            // The zero indicator is then updated for the new bounds.
            this.SynchronizeFeaturedMeasures();
            this.ToggleAxis();
        }

        /// <summary>
        /// Called when the size of control is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ReCalculateRange();
        }

        /// <summary>
        /// Returns the automation peer for this control.
        /// </summary>
        /// <returns>A <see cref="System.Windows.Automation.Peers.AutomationPeer"/> for the <see cref="T:System.Windows.Controls.Control"/> object.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadBulletGraphBaseAutomationPeer(this);
        }

        /// <summary>
        /// Called by the Range property's metadata. It forwards to the virtual instance method so
        /// derived classes can extend the reaction.
        /// </summary>
        private static void OnRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadBulletGraphBase).OnRangeChanged();
        }

        private static void OnAdditionalComparativeMeasuresPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The same instance was assigned again. Rewiring would only detach and reattach the
            // same handler and rebuild needlessly, so it is skipped.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            (sender as RadBulletGraphBase).OnAdditionalComparativeMeasuresSourceChanged(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }

        private static void OnQualitativeRangesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // An unchanged instance needs no rewiring or recalculation.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            (sender as RadBulletGraphBase).OnQualitativeRangesChanged(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }

        /// <summary>
        /// Shared by ComparativeMeasure, its brush and its thickness. The merged collection is
        /// rebuilt first, because CalculateDataRange reads MergedComparativeMeasures.
        /// </summary>
        private static void OnComparativeMeasurePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadBulletGraphBase).SynchronizeComparativeMeasures();
            (sender as RadBulletGraphBase).ReCalculateRange();
        }

        /// <summary>
        /// Featured objects are rebuilt against the current Range first. If ReCalculateRange then
        /// replaces Range, OnRangeChanged rebuilds them again and toggles the axis once more.
        /// </summary>
        private static void OnFeaturedMeasurePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadBulletGraphBase).SynchronizeFeaturedMeasures();
            (sender as RadBulletGraphBase).ReCalculateRange();
            (sender as RadBulletGraphBase).ToggleAxis();
        }

        /// <summary>
        /// Shared by Minimum, Maximum and Step, which only affect the range calculation.
        /// </summary>
        private static void OnRangePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadBulletGraphBase).ReCalculateRange();
        }

        /// <summary>
        /// Callers pass the result of an as cast, so a collection that is null or does not raise
        /// change notifications is simply not watched.
        /// </summary>
        private static void AttachCollectionChanged(INotifyCollectionChanged collection, NotifyCollectionChangedEventHandler handler)
        {
            if (collection == null)
            {
                return;
            }

            collection.CollectionChanged += handler;
        }

        /// <summary>
        /// OldItems and NewItems of a collection-change event can be null, for example on a Reset,
        /// hence the null check.
        /// </summary>
        private static void AttachItemPropertyChanged(IEnumerable collection, PropertyChangedEventHandler handler)
        {
            if (collection == null)
            {
                return;
            }

            foreach (var item in collection)
            {
                (item as INotifyPropertyChanged).PropertyChanged += handler;
            }
        }

        /// <summary>
        /// Counterpart of AttachCollectionChanged. Removing a delegate that was never added leaves
        /// the event unchanged.
        /// </summary>
        private static void DetachCollectionChanged(INotifyCollectionChanged collection, NotifyCollectionChangedEventHandler handler)
        {
            if (collection == null)
            {
                return;
            }

            collection.CollectionChanged -= handler;
        }

        /// <summary>
        /// Mirrors AttachItemPropertyChanged for removed items, with the same null handling.
        /// </summary>
        private static void DetachItemPropertyChanged(IEnumerable collection, PropertyChangedEventHandler handler)
        {
            if (collection == null)
            {
                return;
            }

            foreach (var item in collection)
            {
                (item as INotifyPropertyChanged).PropertyChanged -= handler;
            }
        }

        /// <summary>
        /// Projects each item's Value and delegates to the array overload. A null collection
        /// reports no data and leaves min and max untouched.
        /// </summary>
        private static bool TryCreateDataRange<T>(
            ref double min, ref double max, IList<T> collection) where T : IProvideMeasureValue
        {
            if (collection == null)
            {
                return false;
            }

            var values = collection.Select(range => range.Value).ToArray();
            return RadBulletGraphBase.TryCreateDataRange(ref min, ref max, values);
        }

        /// <summary>
        /// Widens min and max using only the non-NaN values. Example: min = double.MaxValue, max =
        /// double.MinValue and values {NaN, 30, 70} give min 30, max 70 and true. {NaN, NaN} or an
        /// empty array returns false and leaves both as they were.
        /// </summary>
        private static bool TryCreateDataRange(ref double min, ref double max, params double[] collection)
        {
            var result = false;
            if (null != collection && collection.Length > 0)
            {
                var values = collection.Where(value => !double.IsNaN(value));
                if (values.Count() != 0)
                {
                    min = Math.Min(min, values.Min());
                    max = Math.Max(max, values.Max());
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Calculates the data range.
        /// </summary>
        /// <returns>If has any data returns true; otherwise false.</returns>
        private bool CalculateDataRange(out double dataMin, out double dataMax)
        {
            // min and max start at the extreme doubles so that the first real value replaces them.
            // double.MinValue is the most negative double, not the smallest positive one.
            var hasData = false;
            var min = double.MaxValue;
            var max = double.MinValue;

            dataMin = double.NaN;
            dataMax = double.NaN;

            // The three sources are folded in turn into the same min and max. hasData becomes true
            // as soon as any source contributed a non-NaN value.
            var hasValueSet = RadBulletGraphBase.TryCreateDataRange<QualitativeRange>(ref min, ref max, this.QualitativeRanges);
            hasData |= hasValueSet;

            hasValueSet = RadBulletGraphBase.TryCreateDataRange<ComparativeMeasure>(ref min, ref max, this.MergedComparativeMeasures);
            hasData |= hasValueSet;

            hasValueSet = RadBulletGraphBase.TryCreateDataRange(ref min, ref max, this.FeaturedMeasure, this.ProjectedValue);
            hasData |= hasValueSet;

            // The lower bound is pulled down to zero, so the scale starts at or below 0. Example:
            // values {40, 55, 80} give 0..80, and {-15, 60} give -15..60. The upper bound is not
            // lifted, so {-30, -10} give -30..-10.
            min = Math.Min(min, 0);

            // Without data, both outputs stay NaN even though min was just changed, and the caller
            // keeps the current Range.
            if (hasData)
            {
                dataMin = min;
                dataMax = max;
            }

            return hasData;
        }

        private void OnAdditionalComparativeMeasuresCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed items lose the item handler and added items gain it, so later edits on an
            // added measure trigger a recalculation.
            RadBulletGraphBase.DetachItemPropertyChanged(
                e.OldItems, this.OnAdditionalComparativeMeasuresItemChanged);
            RadBulletGraphBase.AttachItemPropertyChanged(
                e.NewItems, this.OnAdditionalComparativeMeasuresItemChanged);

            // The merged collection is rebuilt before the range, so added or removed measures
            // count in the extent.
            this.SynchronizeComparativeMeasures();
            this.ReCalculateRange();
        }

        private void OnAdditionalComparativeMeasuresItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only recalculates. The merged collection is not rebuilt for a property edit on an
            // item.
            this.ReCalculateRange();
        }

        private void OnAdditionalComparativeMeasuresSourceChanged(
            IEnumerable oldValue, IEnumerable newValue)
        {
            // Handlers move from the old collection to the new one before merging, so only the
            // current collection's changes are followed.
            RadBulletGraphBase.DetachCollectionChanged(
                oldValue as INotifyCollectionChanged, this.OnAdditionalComparativeMeasuresCollectionChanged);
            RadBulletGraphBase.AttachCollectionChanged(
                newValue as INotifyCollectionChanged, this.OnAdditionalComparativeMeasuresCollectionChanged);

            this.SynchronizeComparativeMeasures();
            this.ReCalculateRange();
        }

        private void OnQualitativeRangesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Same item bookkeeping as for the additional comparative measures, so edits on ranges
            // added later are noticed.
            RadBulletGraphBase.DetachItemPropertyChanged(e.OldItems, this.OnQualitativeRangeItemChanged);
            RadBulletGraphBase.AttachItemPropertyChanged(e.NewItems, this.OnQualitativeRangeItemChanged);

            this.ReCalculateRange();
        }

        private void OnQualitativeRangeItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a range item recalculates, whichever property it was.
            this.ReCalculateRange();
        }

        private void OnQualitativeRangesChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The handler moves to the new collection before the range is recalculated from its
            // items.
            RadBulletGraphBase.DetachCollectionChanged(oldValue as INotifyCollectionChanged, this.OnQualitativeRangesCollectionChanged);
            RadBulletGraphBase.AttachCollectionChanged(newValue as INotifyCollectionChanged, this.OnQualitativeRangesCollectionChanged);

            this.ReCalculateRange();
        }

        private void ReCalculateRange()
        {
            // Derived classes supply the interval count. Zero means no range can be built yet, and
            // the current Range is kept.
            var intervalCount = this.CalculateIntervalCount();
            if (intervalCount == 0)
            {
                return;
            }

            double dataMin, dataMax;
            // No non-NaN value in any source, so the current Range is kept.
            if (!this.CalculateDataRange(out dataMin, out dataMax))
            {
                return;
            }

            // Built from the data extent, which already reaches down to zero or below, and from
            // the interval count.
            var autoRange = new AutoRange(dataMin, dataMax,
                                           intervalCount, true);

            // With AutoRange false, each non-NaN user value overrides the matching computed bound
            // or step. NaN leaves the computed value in place.
            if (!this.AutoRange)
            {
                if (!double.IsNaN(this.Minimum))
                {
                    autoRange.ShouldRoundMinValue = false;
                    autoRange.UserMinValue = this.Minimum;
                }

                if (!double.IsNaN(this.Maximum))
                {
                    autoRange.UserMaxValue = this.Maximum;
                }

                if (!double.IsNaN(this.Step))
                {
                    autoRange.UserStep = this.Step;
                }

                // If the user values leave a Delta of zero or less, the maximum is reset to
                // ActualMinValue + ActualStep. For ActualMinValue 100 and ActualStep 10, that
                // gives a maximum of 110.
                if (autoRange.Delta <= 0)
                {
                    autoRange.UserMaxValue = autoRange.ActualMinValue + autoRange.ActualStep;
                }
            }

            // Range is assigned only when != reports a difference, so an equal result does not
            // raise OnRangeChanged again.
            if (autoRange != this.Range)
            {
                this.Range = autoRange;
            }
        }

        private void SynchronizeComparativeMeasures()
        {
            (this.MergedComparativeMeasures).Clear();

            // The merged list is built separately and added with a single AddRange after the
            // Clear, with the base measure first.
            var mergedMeasures = new List<ComparativeMeasure>();
            // ComparativeMeasure.Create returns null when the value or thickness is NaN or the
            // brush is null, which makes the scalar measure optional. The measure receives the
            // current Range.
            var baseMeasure = Telerik.Windows.Controls.BulletGraph.ComparativeMeasure.Create(this.Range, this.ComparativeMeasure, this.ComparativeMeasureThickness, this.ComparativeMeasureBrush);
            if (null != baseMeasure)
            {
                mergedMeasures.Add(baseMeasure);
            }

            // A null or empty additional collection adds nothing; otherwise items keep their
            // order. Example: ComparativeMeasure 75 with a brush plus two additional measures
            // gives three merged entries, with the base one first.
            if ((null != this.AdditionalComparativeMeasures) && (this.AdditionalComparativeMeasures.Count > 0))
            {
                foreach (var measure in this.AdditionalComparativeMeasures)
                {
                    mergedMeasures.Add(measure);
                }
            }

            (this.MergedComparativeMeasures).AddRange(mergedMeasures);
        }

        private void SynchronizeFeaturedMeasures()
        {
            // Both objects are recreated from the current Range on every call, so a change of
            // either value, either brush or Range replaces them.
            var projected = Telerik.Windows.Controls.BulletGraph.FeaturedMeasure.Create(this.Range, this.ProjectedValue, this.ProjectedValueBrush);
            this.ProjectedMeasureInternal = projected;

            var featured = Telerik.Windows.Controls.BulletGraph.FeaturedMeasure.Create(this.Range, this.FeaturedMeasure, this.FeaturedMeasureBrush);
            this.FeaturedMeasureInternal = featured;
        }

        private void ToggleAxis()
        {
            // If no panel named AxisPanelName is found, or Range is still null, there is nothing
            // to toggle.
            var axisPanel = this.GetChildByName(AxisPanelName) as Panel;
            if (null == axisPanel || this.Range == null)
            {
                return;
            }
            // A bound exactly at zero counts as an empty interval, so the indicator appears only
            // when zero lies strictly inside. Example: -20..60 with ContainsZero true shows it,
            // while 0..100 clears it.
            var containsEmptyInterval = this.Range.ActualMinValue == 0 || this.Range.ActualMaxValue == 0;
            if (this.Range.ContainsZero && !containsEmptyInterval)
            {
                // At most one ZeroIndicator is added. If the panel already has children, they are
                // re-arranged for the new range instead.
                if (axisPanel.Children.Count == 0)
                {
                    var control = new ZeroIndicator();
                    // The indicator takes its theme from this control before it joins the panel.
                    StyleManager.SetThemeFromParent(control, this);
                    (axisPanel).Children.Add(control);
                }
                else
                {
                    axisPanel.InvalidateArrange();
                }
            }
            else
            {
                // Zero lies outside the range or on a bound, so the indicator is removed.
                axisPanel.Children.Clear();
            }
        }

        /// <summary>
        /// Identifies the <see cref="AdditionalComparativeMeasures"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AdditionalComparativeMeasuresProperty = DependencyProperty.Register(
            "AdditionalComparativeMeasures",
            typeof(ComparativeMeasuresCollection),
            typeof(RadBulletGraphBase),
            new PropertyMetadata(OnAdditionalComparativeMeasuresPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AutoRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoRangeProperty = DependencyProperty.Register(
            "AutoRange",
            typeof(bool),
            typeof(RadBulletGraphBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ComparativeMeasureBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComparativeMeasureBrushProperty = DependencyProperty.Register(
            "ComparativeMeasureBrush",
            typeof(Brush),
            typeof(RadBulletGraphBase),
            new PropertyMetadata(OnComparativeMeasurePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ComparativeMeasure"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComparativeMeasureProperty = DependencyProperty.Register("ComparativeMeasure",
            typeof(double), typeof(RadBulletGraphBase),
            new PropertyMetadata(double.NaN, OnComparativeMeasurePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ComparativeMeasureThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComparativeMeasureThicknessProperty = DependencyProperty.Register(
            "ComparativeMeasureThickness",
            typeof(double),
            typeof(RadBulletGraphBase),
            new PropertyMetadata(OnComparativeMeasurePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FeaturedMeasureBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FeaturedMeasureBrushProperty = DependencyProperty.Register(
            "FeaturedMeasureBrush",
            typeof(Brush),
            typeof(RadBulletGraphBase),
            new PropertyMetadata(OnFeaturedMeasurePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FeaturedMeasure"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FeaturedMeasureProperty = DependencyProperty.Register("FeaturedMeasure",
            typeof(double), typeof(RadBulletGraphBase),
            new PropertyMetadata(double.NaN, OnFeaturedMeasurePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
            typeof(double), typeof(RadBulletGraphBase), new PropertyMetadata(double.NaN, OnRangePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum",
            typeof(double), typeof(RadBulletGraphBase), new PropertyMetadata(double.NaN, OnRangePropertyChanged));

        /// <summary>
        /// Identifies the Orientation attached property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.RegisterAttached(
            "Orientation",
            typeof(Orientation),
            typeof(RadBulletGraphBase),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Identifies the <see cref="ProjectedValueBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProjectedValueBrushProperty = DependencyProperty.Register(
            "ProjectedValueBrush",
            typeof(Brush),
            typeof(RadBulletGraphBase),
            new PropertyMetadata(OnFeaturedMeasurePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ProjectedValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProjectedValueProperty = DependencyProperty.Register("ProjectedValue",
            typeof(double), typeof(RadBulletGraphBase),
            new PropertyMetadata(double.NaN, OnFeaturedMeasurePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="QualitativeRanges"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty QualitativeRangesProperty = DependencyProperty.Register("QualitativeRanges",
            typeof(QualitativeRangeCollection), typeof(RadBulletGraphBase), new PropertyMetadata(OnQualitativeRangesPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="QualityGoodBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty QualityGoodBrushProperty = DependencyProperty.Register("QualityGoodBrush",
            typeof(Brush), typeof(RadBulletGraphBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="QualityPoorBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty QualityPoorBrushProperty = DependencyProperty.Register(
            "QualityPoorBrush",
            typeof(Brush),
            typeof(RadBulletGraphBase),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="QualitySatisfactoryBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty QualitySatisfactoryBrushProperty = DependencyProperty.Register(
            "QualitySatisfactoryBrush",
            typeof(Brush),
            typeof(RadBulletGraphBase),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="QuantitativeScaleVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty QuantitativeScaleVisibilityProperty = DependencyProperty.Register(
            "QuantitativeScaleVisibility",
            typeof(Visibility),
            typeof(RadBulletGraphBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Step"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step",
            typeof(double), typeof(RadBulletGraphBase), new PropertyMetadata(double.NaN, OnRangePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="TextFormatString"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextFormatStringProperty = DependencyProperty.Register(
            "TextFormatString",
            typeof(string),
            typeof(RadBulletGraphBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Range"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range",
            typeof(AutoRange), typeof(RadBulletGraphBase), new PropertyMetadata(OnRangeChanged));

        /// <summary>
        /// Identifies the <see cref="MergedComparativeMeasures"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MergedComparativeMeasuresProperty = DependencyProperty.Register("MergedComparativeMeasures",
            typeof(ComparativeMeasuresCollection), typeof(RadBulletGraphBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="FeaturedMeasureInternal"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FeaturedMeasureInternalProperty = DependencyProperty.Register("FeaturedMeasureInternal",
            typeof(FeaturedMeasure), typeof(RadBulletGraphBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ProjectedMeasureInternal"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProjectedMeasureInternalProperty = DependencyProperty.Register("ProjectedMeasureInternal",
            typeof(FeaturedMeasure), typeof(RadBulletGraphBase), new PropertyMetadata());
    }
}
