/*
 * Groups ranges and nested groups, relays their enter, leave, timeout, size and location events as
 * its own, and binds each child range's Location, Offset and Visibility to the group's values.
 * Replacing Children, or setting ScaleRanges, wires handlers to every item of the new collection
 * and raises ChildrenCollectionChanged with Reset. Later adds and removes are wired per item
 * through OnChildrenCollectionChanged. WorkCollection prefers Children over ScaleRanges, and
 * CheckRange and the Max-sorted lookups read from it. Attached ranges record this group, so a Min
 * or Max change in one range can re-check its objects against all siblings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
namespace Telerik.Windows.Controls.Gauge {
    /// <summary>
    /// XAML content placed inside a group element goes into Children.
    /// </summary>
    [ContentProperty("Children")]
    public class GaugeRangeGroup : RangeEventSource {
        public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register("Children", typeof(GaugeRangeCollection), typeof(GaugeRangeGroup), new PropertyMetadata(null, new PropertyChangedCallback(GaugeRangeGroup.ChildrenChangedHandler)));
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(ScaleObjectLocation), typeof(GaugeRangeGroup), new PropertyMetadata(ScaleObjectLocation.Outside, new PropertyChangedCallback(GaugeRangeGroup.LocationChangedHandler)));
        /// <summary>
        /// The default Offset is 0 star. A change to Location or Offset raises LocationChanged
        /// through LocationChangedHandler.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(GaugeMeasure), typeof(GaugeRangeGroup), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Star), new PropertyChangedCallback(GaugeRangeGroup.LocationChangedHandler)));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(GaugeRangeGroup), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Occurs when the property of an individual item changes.
        /// </summary>
        private NotifyCollectionChangedEventHandler childrenCollectionChanged;
        private GaugeRangeCollection scaleRanges;
        public GaugeRangeGroup() {
            // Setting a fresh collection runs ChildrenChangedHandler, which wires it. Children is
            // therefore non-null unless it is later set to null, and only then does WorkCollection
            // fall back to ScaleRanges.
            this.SetValue(GaugeRangeGroup.ChildrenProperty, new GaugeRangeCollection());
        }
        /// <summary>
        /// Is raised when an individual item in the collection changed
        /// </summary>
        public event NotifyCollectionChangedEventHandler ChildrenCollectionChanged {
            add {
                this.childrenCollectionChanged += value;
            }
            remove {
                this.childrenCollectionChanged -= value;
            }
        }
        public GaugeRangeCollection Children {
            get {
                return (GaugeRangeCollection)this.GetValue(ChildrenProperty);
            }
            set {
                this.SetValue(ChildrenProperty, value);
            }
        }
        public ScaleObjectLocation Location {
            get {
                return (ScaleObjectLocation)this.GetValue(LocationProperty);
            }
            set {
                this.SetValue(LocationProperty, value);
            }
        }
        public GaugeMeasure Offset {
            get {
                return (GaugeMeasure)this.GetValue(OffsetProperty);
            }
            set {
                this.SetValue(OffsetProperty, value);
            }
        }
        public Visibility Visibility {
            get {
                return (Visibility)this.GetValue(VisibilityProperty);
            }
            set {
                this.SetValue(VisibilityProperty, value);
            }
        }
        internal GaugeRangeCollection ScaleRanges {
            get {
                return this.scaleRanges;
            }
            set {
                // A non-null value is subscribed for changes, every item in it is attached, and a
                // Reset is raised. A null value only clears the field.
                this.scaleRanges = value;
                if (this.scaleRanges != null) {
                    ((INotifyCollectionChanged)this.scaleRanges).CollectionChanged += new NotifyCollectionChangedEventHandler(OnChildrenCollectionChanged);
                    AttachEvents(this.scaleRanges);
                    NotifyCollectionChangedEventArgs ccchArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    this.GroupChildrenCollectionChanged(this.ScaleRanges, ccchArgs);
                }
            }
        }
        /// <summary>
        /// Returns Children whenever it is non-null, so ScaleRanges is used only after Children has
        /// been set to null.
        /// </summary>
        internal GaugeRangeCollection WorkCollection {
            get {
                if (this.Children != null) {
                    return this.Children;
                }
                return this.ScaleRanges;
            }
        }
        /// <summary>
        /// Only direct GaugeRange items are checked, and nested groups are skipped. Ranges are
        /// checked in collection order. Because entering one range releases the object from
        /// another, with overlapping ranges the last matching range holds the object, unless an
        /// animation blocks the move.
        /// </summary>
        public void CheckRange(DependencyObject valueObject) {
            if (this.WorkCollection != null) {
                foreach (RangeEventSource rangeEventSource in this.WorkCollection) {
                    GaugeRange range = rangeEventSource as GaugeRange;
                    if (range != null) {
                        range.InRange(valueObject);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the two highest-Max solid-brush ranges whose Min does not exceed the value,
        /// ordered by ascending Max. For eligible ranges with Max 30, 60 and 90, it returns the 60
        /// and 90 ranges. With one eligible range it returns one, and with none it returns an empty
        /// list.
        /// </summary>
        internal List<GaugeRange> GetLastRangesByValue(double value) {
            List<GaugeRange> ranges = new List<GaugeRange>();
            List<GaugeRange> sortedRanges = this.GetRangesOrderByMax(value, true);
            if (sortedRanges.Count > 0) {
                ranges.Add(sortedRanges[sortedRanges.Count - 1]);
            }
            if (sortedRanges.Count > 1) {
                ranges.Insert(0, sortedRanges[sortedRanges.Count - 2]);
            }
            return ranges;
        }
        internal List<GaugeRange> GetRangesOrderByMax(double value, bool ignoreExceptSolid) {
            List<GaugeRange> ranges = new List<GaugeRange>();
            foreach (RangeEventSource rangeEventSource in this.WorkCollection) {
                GaugeRange range = rangeEventSource as GaugeRange;
                if (range != null && range.IndicatorBackground != null) {
                    if (range.IndicatorBackground is SolidColorBrush || !ignoreExceptSolid) {
                        // Written as !(value < Min), so a range whose Min is NaN is kept.
                        if (!(value < range.Min)) {
                            ranges.Add(range);
                        }
                    }
                }
            }
            // Sorts by ascending Max. List.Sort is not stable, so ranges with equal Max may come
            // out in any order.
            ranges.Sort((range1, range2) => {
                if (range1.Max != range2.Max) {
                    if (range1.Max > range2.Max) {
                        return 1;
                    }
                    return -1;
                }
                return 0;
            });
            return ranges;
        }
        private static void ChildrenChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            // Re-setting the same collection does nothing, which avoids wiring the same handlers
            // twice.
            if (eventArgs.OldValue == eventArgs.NewValue) {
                return;
            }
            GaugeRangeGroup group = source as GaugeRangeGroup;
            if (group != null) {
                GaugeRangeCollection oldCollection = eventArgs.OldValue as GaugeRangeCollection;
                if (oldCollection != null) {
                    ((INotifyCollectionChanged)oldCollection).CollectionChanged -= new NotifyCollectionChangedEventHandler(group.OnChildrenCollectionChanged);
                    // Unhooks the old collection and every item in it, so the replaced children
                    // stop relaying events through this group.
                    group.DetachEvents(oldCollection);
                }
                GaugeRangeCollection newCollection = eventArgs.NewValue as GaugeRangeCollection;
                if (newCollection != null) {
                    ((INotifyCollectionChanged)newCollection).CollectionChanged += new NotifyCollectionChangedEventHandler(group.OnChildrenCollectionChanged);
                    group.AttachEvents(newCollection);
                    NotifyCollectionChangedEventArgs ccchArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    // Raised with Reset so subscribers, including parent groups, rebuild their
                    // view of the whole new collection.
                    group.GroupChildrenCollectionChanged(group.WorkCollection, ccchArgs);
                }
            }
        }
        private static void LocationChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            GaugeRangeGroup indicatorGroup = source as GaugeRangeGroup;
            if (indicatorGroup != null) {
                indicatorGroup.Range_LocationChanged(indicatorGroup, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Links one child to this group. A range gets its Group and bindings, every child's events
        /// are relayed through this group, a nested group receives the template and bubbles its
        /// changes here, and the child takes this group's owner scale. If the group has no owner
        /// yet, the child's owner is set to null as well.
        /// </summary>
        private void AttachEventHandlers(RangeEventSource eventSource) {
            GaugeRange range = eventSource as GaugeRange;
            if (range != null) {
                range.Group = this;
                this.SetupBinding(range, ScaleObject.LocationProperty, "Location");
                this.SetupBinding(range, ScaleObject.OffsetProperty, "Offset");
                this.SetupBinding(range, GaugeRange.VisibilityProperty, "Visibility");
            }
            eventSource.EnterRange += new System.EventHandler<RangeEventArgs> (this.Range_EnterRange);
            eventSource.LeaveRange += new System.EventHandler<RangeEventArgs> (this.Range_LeaveRange);
            eventSource.LocationChanged += new System.EventHandler (this.Range_LocationChanged);
            eventSource.RangeTimeout += new System.EventHandler<RangeEventArgs> (this.Range_RangeTimeout);
            eventSource.SizeChanged += new System.EventHandler (this.Range_SizeChanged);
            GaugeRangeGroup childGroup = eventSource as GaugeRangeGroup;
            if (childGroup != null) {
                if (childGroup.Children != null) {
                    // The template comes from WorkCollection, which is Children whenever Children
                    // is set.
                    childGroup.Children.ItemTemplate = this.WorkCollection.ItemTemplate;
                }
                childGroup.ChildrenCollectionChanged += new NotifyCollectionChangedEventHandler(GroupChildrenCollectionChanged);
            }
            ScaleBase owner = ScaleObject.GetOwner(this);
            ScaleObject.SetOwner(eventSource, owner);
        }
        private void AttachEvents(IList collection) {
            foreach (RangeEventSource rangeEventSource in collection) {
                this.AttachEventHandlers(rangeEventSource);
            }
        }
        /// <summary>
        /// Reverses AttachEventHandlers. It clears Group, the event relays, a nested group's
        /// template and bubbling, and the owner.
        /// </summary>
        private void DetachEventHandlers(RangeEventSource eventSource) {
            GaugeRange range = eventSource as GaugeRange;
            if (range != null) {
                range.Group = null;
            }
            eventSource.EnterRange -= new System.EventHandler<RangeEventArgs> (this.Range_EnterRange);
            eventSource.LeaveRange -= new System.EventHandler<RangeEventArgs> (this.Range_LeaveRange);
            eventSource.LocationChanged -= new System.EventHandler (this.Range_LocationChanged);
            eventSource.RangeTimeout -= new System.EventHandler<RangeEventArgs> (this.Range_RangeTimeout);
            eventSource.SizeChanged -= new System.EventHandler (this.Range_SizeChanged);
            GaugeRangeGroup childGroup = eventSource as GaugeRangeGroup;
            if (childGroup != null) {
                if (childGroup.Children != null) {
                    childGroup.Children.ItemTemplate = null;
                }
                childGroup.ChildrenCollectionChanged -= new NotifyCollectionChangedEventHandler(GroupChildrenCollectionChanged);
            }
            ScaleObject.SetOwner(eventSource, null);
        }
        private void DetachEvents(IList collection) {
            foreach (RangeEventSource rangeEventSource in collection) {
                this.DetachEventHandlers(rangeEventSource);
            }
        }
        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // A Replace carries both old and new items, so one change can detach and attach in the
            // same call.
            if (e.OldItems != null) {
                this.DetachEvents(e.OldItems);
            }
            if (e.NewItems != null) {
                this.AttachEvents(e.NewItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset) {
                foreach (RangeEventSource rangeEventSource in this.WorkCollection) {
                    DependencyObject range = rangeEventSource;
                    if (range != null) {
                        this.SetupBinding(range, ScaleObject.LocationProperty, "Location");
                        this.SetupBinding(range, ScaleObject.OffsetProperty, "Offset");
                    }
                    // Detaching before attaching keeps each handler subscribed exactly once, even
                    // for items that were already wired.
                    this.DetachEventHandlers(rangeEventSource);
                    this.AttachEventHandlers(rangeEventSource);
                }
            }
            // Forwarded with WorkCollection as the sender rather than the original sender.
            this.GroupChildrenCollectionChanged(this.WorkCollection, e);
        }
        private void GroupChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (this.childrenCollectionChanged != null) {
                this.childrenCollectionChanged(sender, e);
            }
        }
        /// <summary>
        /// Binds the target property to the named property of this group. This replaces any binding
        /// already set on that property of the child.
        /// </summary>
        private void SetupBinding(DependencyObject range, DependencyProperty property, string propertyPath) {
            Binding locationBinding = new Binding(propertyPath);
            locationBinding.Source = this;
            BindingOperations.SetBinding(range, property, locationBinding);
        }
    }
}
