/*
 * Combines two simple filters into one AND/OR composite. Both filters are made by the column,
 * start with UnsetValue and IsEqualTo, and are reached through the explicit IFieldFilterDescriptor
 * members. Filter expressions and ToString are delegated to the composite, and any property change
 * on the composite is passed on as a change with an empty property name.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a composite filter that combines two simple filters with one of the operators AND or OR.
    /// </summary>
    internal class FieldFilterDescriptor : DescriptorBase, IFieldFilterDescriptor
    {
        private readonly IFilterableColumn column;

        private readonly CompositeFilterDescriptor compositeFilter;

        private readonly OperatorValueFilterDescriptorBase filter1;
        private readonly OperatorValueFilterDescriptorBase filter2;

        public FieldFilterDescriptor(IFilterableColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            this.column = column;

            // Both filters start unset, so the composite adds no condition until a value is given.
            this.filter1 = this.column.CreateSimpleFilterDescriptor(OperatorValueFilterDescriptorBase.UnsetValue, FilterOperator.IsEqualTo);
            this.filter2 = this.column.CreateSimpleFilterDescriptor(OperatorValueFilterDescriptorBase.UnsetValue, FilterOperator.IsEqualTo);

            this.compositeFilter = new CompositeFilterDescriptor();
            // AND is the starting operator, and Clear restores it.
            this.compositeFilter.LogicalOperator = FilterCompositionLogicalOperator.And;

            this.compositeFilter.FilterDescriptors.Add(this.filter1);
            this.compositeFilter.FilterDescriptors.Add(this.filter2);

            this.compositeFilter.PropertyChanged += this.OnCompositeFilterPropertyChanged;
        }

        OperatorValueFilterDescriptorBase IFieldFilterDescriptor.Filter1
        {
            get
            {
                return this.filter1;
            }
        }

        OperatorValueFilterDescriptorBase IFieldFilterDescriptor.Filter2
        {
            get
            {
                return this.filter2;
            }
        }

        FilterCompositionLogicalOperator IFieldFilterDescriptor.LogicalOperator
        {
            get
            {
                return this.compositeFilter.LogicalOperator;
            }

            set
            {
                this.compositeFilter.LogicalOperator = value;
            }
        }

        bool IFieldFilterDescriptor.IsActive
        {
            get
            {
                // The field filter counts as active as soon as either of its two filters is
                // active.
                return this.filter1.IsActive || this.filter2.IsActive;
            }
        }

        void IFieldFilterDescriptor.Clear()
        {
            var self = this as IFieldFilterDescriptor;
            // Resets the composite to AND and both filters to UnsetValue with IsEqualTo; each
            // value is cleared before its operator is reset.
            self.LogicalOperator = FilterCompositionLogicalOperator.And;

            self.Filter1.Value = OperatorValueFilterDescriptorBase.UnsetValue;
            self.Filter1.Operator = FilterOperator.IsEqualTo;

            self.Filter2.Value = OperatorValueFilterDescriptorBase.UnsetValue;
            self.Filter2.Operator = FilterOperator.IsEqualTo;
        }

        Expression IFilterDescriptor.CreateFilterExpression(Expression instance)
        {
            // The options are copied on every call, so the composite always builds its expression
            // with this descriptor's current options.
            this.compositeFilter.ExpressionBuilderOptions.CopyFrom(this.ExpressionBuilderOptions);
            return this.compositeFilter.CreateFilterExpression(instance);
        }

        private void OnCompositeFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty property name tells listeners that all properties may have changed,
            // whichever composite property actually changed.
            this.OnPropertyChanged(String.Empty);
        }

        public override string ToString()
        {
            return this.compositeFilter.ToString();
        }
    }
}
