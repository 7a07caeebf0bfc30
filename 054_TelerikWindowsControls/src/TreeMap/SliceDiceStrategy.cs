/*
 * A layout strategy wrapping one SliceDiceAlgorithm, created in the constructor, which is handed
 * to every item the strategy is applied to. SortDirection and Orientation are dependency
 * properties whose change callbacks write the new value straight into that algorithm. Items
 * sharing this strategy therefore see the change through the same algorithm object. The
 * constructor seeds both properties from the algorithm's own defaults, so the properties and the
 * algorithm start out equal.
 */
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    public sealed class SliceDiceStrategy : LayoutStrategyBase
    {
        private TreeMapAlgorithm algorithm;

        public SliceDiceStrategy()
        {
            var sliceDiceAlgorithm = new SliceDiceAlgorithm();
            this.algorithm = sliceDiceAlgorithm;

            // A callback fires only when the value differs from the property's default, which for
            // an enum is its zero value. When the values are equal, the algorithm already holds
            // that value.
            this.SortDirection = sliceDiceAlgorithm.SortDirection;
            this.Orientation = sliceDiceAlgorithm.Orientation;
        }

        public ListSortDirection SortDirection
        {
            get
            {
                return (ListSortDirection)this.GetValue(SortDirectionProperty);
            }
            set
            {
                this.SetValue(SortDirectionProperty, value);
            }
        }

        public SliceDiceOrientation Orientation
        {
            get
            {
                return (SliceDiceOrientation)this.GetValue(OrientationProperty);
            }
            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Always returns the instance created in the constructor.
        /// </summary>
        internal override TreeMapAlgorithm Algorithm
        {
            get
            {
                return this.algorithm;
            }
        }

        /// <summary>
        /// The static field initializers run before any instance constructor, so these are
        /// registered before the constructor sets them.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection",
            typeof(ListSortDirection),
            typeof(SliceDiceStrategy),
            new PropertyMetadata(OnSortDirectionChanged));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
            typeof(SliceDiceOrientation),
            typeof(SliceDiceStrategy),
            new PropertyMetadata(OnOrientationChanged));

        /// <summary>
        /// The sender is always a SliceDiceStrategy, whose Algorithm is a SliceDiceAlgorithm, so
        /// both casts hold.
        /// </summary>
        private static void OnSortDirectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var algorithm = (sender as SliceDiceStrategy).Algorithm;
            var newValue = (ListSortDirection)e.NewValue;
            (algorithm as SliceDiceAlgorithm).SortDirection = newValue;
        }

        /// <summary>
        /// Mirrors OnSortDirectionChanged for the orientation.
        /// </summary>
        private static void OnOrientationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var algorithm = (sender as SliceDiceStrategy).Algorithm;
            var newValue = (SliceDiceOrientation)e.NewValue;
            (algorithm as SliceDiceAlgorithm).Orientation = newValue;
        }
    }
}
