/*
 * Filters a column by a set of checked distinct values, holding one simple filter descriptor per
 * value inside an OR composite, so a row passes when it matches any checked value. Values are
 * added and removed through the explicit IDistinctValuesFilterDescriptor members, and each
 * descriptor is created by the column with the current comparison operator and case sensitivity
 * switched on. When a filter expression is requested and the column opts into optimized queries,
 * the number of checked values is compared with the column's full distinct set, and past half an
 * AND of not-equal tests on the unchecked values is built instead. Changes to the inner composite
 * and to the comparison operator are raised as PropertyChanged with an empty name.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using Telerik.Windows.Data;

    internal class DistinctValuesFilterDescriptor : DescriptorBase, IDistinctValuesFilterDescriptor, IFilterDescriptor
    {
        /// <summary>
        /// Operator given to descriptors created by AddDistinctValue; changing it leaves
        /// descriptors already held untouched.
        /// </summary>
        private FilterOperator distinctValuesComparisonOperator = FilterOperator.IsEqualTo;
        private readonly IFilterableColumn column;
        private readonly CompositeFilterDescriptor compositeFilter;

        public DistinctValuesFilterDescriptor(IFilterableColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            this.column = column;

            this.compositeFilter = new CompositeFilterDescriptor();
            // OR composition: a row passes when any one checked value matches.
            this.compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.Or;
            this.compositeFilter.PropertyChanged += this.OnCompositeFilterPropertyChanged;
        }

        IEnumerable<object> IDistinctValuesFilterDescriptor.DistinctValues
        {
            get
            {
                return this.compositeFilter.FilterDescriptors.Cast<OperatorValueFilterDescriptorBase>().Select(fd => fd.Value);
            }
        }

        IEnumerable<OperatorValueFilterDescriptorBase> IDistinctValuesFilterDescriptor.FilterDescriptors
        {
            get
            {
                return this.compositeFilter.FilterDescriptors.Cast<OperatorValueFilterDescriptorBase>();
            }
        }

        bool IDistinctValuesFilterDescriptor.IsActive
        {
            get
            {
                // True when at least one held descriptor reports itself active; false when no
                // values are held.
                return ((IDistinctValuesFilterDescriptor)this).FilterDescriptors.Any(fd => fd.IsActive);
            }
        }

        OperatorValueFilterDescriptorBase IDistinctValuesFilterDescriptor.TryFindDescriptor(object distinctValue)
        {
            // object.Equals matches equal boxed values and treats two nulls as equal; returns null
            // when the value is not held.
            return ((IDistinctValuesFilterDescriptor)this).FilterDescriptors.FirstOrDefault(fd => object.Equals(fd.Value, distinctValue));
        }

        void IDistinctValuesFilterDescriptor.AddDistinctValue(object distinctValue)
        {
            // Adding a value already held does nothing, so each value has at most one descriptor.
            OperatorValueFilterDescriptorBase descriptor = ((IDistinctValuesFilterDescriptor)this).TryFindDescriptor(distinctValue);

            if (descriptor != null)
            {
                return;
            }

            OperatorValueFilterDescriptorBase filterDescriptor = this.column.CreateSimpleFilterDescriptor(distinctValue, ((IDistinctValuesFilterDescriptor)this).DistinctValuesComparisonOperator);
            // Comparisons are case-sensitive, so strings differing only in case count as different
            // values.
            filterDescriptor.IsCaseSensitive = true;

            this.compositeFilter.FilterDescriptors.Add(filterDescriptor);
        }

        bool IDistinctValuesFilterDescriptor.RemoveDistinctValue(object distinctValue)
        {
            OperatorValueFilterDescriptorBase fd = ((IDistinctValuesFilterDescriptor)this).TryFindDescriptor(distinctValue);

            // Returns false when the value is not held or the composite's Remove reports failure.
            return fd != null && this.compositeFilter.FilterDescriptors.Remove(fd);
        }

        void IDistinctValuesFilterDescriptor.Clear()
        {
            this.compositeFilter.FilterDescriptors.Clear();
        }

        FilterOperator IDistinctValuesFilterDescriptor.DistinctValuesComparisonOperator
        {
            get
            {
                return this.distinctValuesComparisonOperator;
            }

            set
            {
                if (this.distinctValuesComparisonOperator != value)
                {
                    this.distinctValuesComparisonOperator = value;
                    // An empty property name tells listeners the whole descriptor may have
                    // changed.
                    base.OnPropertyChanged(string.Empty);
                }
            }
        }

        Expression IFilterDescriptor.CreateFilterExpression(Expression instance)
        {
            // Without the column's opt-in, the OR of equality descriptors is used.
            if (!this.column.OptimizeDistinctFilterQuery)
            {
                return this.CreateDefaulExpression(instance);
            }

            // The column's full distinct set is fetched anew on every expression build while
            // optimization is on.
            List<object> allDistinctValues = this.column.GetDistinctValues().OfType<object>().ToList();
            List<object> checkedDistinctValues = ((IDistinctValuesFilterDescriptor)this).DistinctValues.ToList();

            // Having more than 50% of the distinct values checked means performance can be improved by using NotEqual
            if (checkedDistinctValues.Count <= allDistinctValues.Count / 2)
            {
                return this.CreateDefaulExpression(instance);
            }

            return this.CreateOptimizedExpression(instance, checkedDistinctValues, allDistinctValues);
        }

        private Expression CreateOptimizedExpression(Expression instance, List<object> checkedDistinctValues, List<object> allDistinctValues)
        {
            var compositeFilterDescriptor = new CompositeFilterDescriptor();
            compositeFilterDescriptor.LogicalOperator = FilterCompositionLogicalOperator.And;
            // Except uses default equality and drops duplicates; checked values absent from the
            // column's set add no test.
            var notEqualDistinctValues = allDistinctValues.Except(checkedDistinctValues);

            foreach (var distinctValue in notEqualDistinctValues)
            {
                OperatorValueFilterDescriptorBase filterDescriptor = this.column.CreateSimpleFilterDescriptor(distinctValue, FilterOperator.IsNotEqualTo);
                filterDescriptor.IsCaseSensitive = true;

                compositeFilterDescriptor.FilterDescriptors.Add(filterDescriptor);
            }

            // The temporary composite gets this descriptor's builder options so both paths build
            // expressions under the same options.
            compositeFilterDescriptor.ExpressionBuilderOptions.CopyFrom(this.ExpressionBuilderOptions);

            return compositeFilterDescriptor.CreateFilterExpression(instance);
        }

        private Expression CreateDefaulExpression(Expression instance)
        {
            // Options are copied at every build so the inner composite uses this descriptor's
            // current options.
            this.compositeFilter.ExpressionBuilderOptions.CopyFrom(this.ExpressionBuilderOptions);
            return this.compositeFilter.CreateFilterExpression(instance);
        }

        private void OnCompositeFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards any change of the inner composite as a change of this whole descriptor.
            base.OnPropertyChanged(string.Empty);
        }

        public override string ToString()
        {
            // Describes the OR composite, whichever expression path is used when filtering.
            return this.compositeFilter.ToString();
        }
    }
}
