/*
 * Groups items by a grid column. The group key comes from the column's member access, optionally
 * wrapped in a call to the column binding's value converter. Aggregate functions come from the
 * column, or from every column of its data control. Setting Column re-hooks property and
 * collection change handlers on the new column and copies its header format string. It also raises
 * PropertyChanged with an empty name so listeners re-evaluate the whole descriptor. Later
 * DataMemberBinding or GroupMemberPath changes on the column trigger the same re-evaluation, and
 * aggregate changes are forwarded as AggregateFunctions notifications.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using Expression = System.Linq.Expressions.Expression;
    using System.Reflection;
    using System.Windows;
    using System.Collections.Specialized;
    using Telerik.Windows.Data;
    using System.Windows.Data;

    /// <summary>
    /// Represents a descriptor for automatic grouping in collection views.
    /// </summary>
    public class ColumnGroupDescriptor : GroupDescriptorBase, IAggregateFunctionsProvider
    {
        /// <summary>
        /// Identifies the <see cref="Column"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.Register("Column", typeof(GridViewColumn), typeof(ColumnGroupDescriptor),
                                        new PropertyMetadata(null,
                                                             new PropertyChangedCallback(OnColumnPropertyChanged)));

        /// <summary>
        /// Looked up once per type. CreateValueConverterExpression calls IValueConverter.Convert
        /// through it inside the key expression, so the converter runs for each item the key
        /// expression is evaluated on.
        /// </summary>
        private static readonly MethodInfo ValueConverterConvertMethod = typeof(IValueConverter).GetMethod("Convert");

        /// <summary>
        /// Gets or sets the value of value of the <see cref="ColumnGroupDescriptor"/>.
        /// This is a dependency property.
        /// </summary>
        public GridViewColumn Column
        {
            get
            {
                return (GridViewColumn)this.GetValue(ColumnProperty);
            }
            set
            {
                this.SetValue(ColumnProperty, value);
            }
        }

        /// <summary>
        /// Gets the content that is displayed in the Header of the group.
        /// Can be the same as ((GroupDescription)this).Value.
        /// </summary>
        public override object DisplayContent
        {
            get
            {
                // A DisplayContent that is set locally or bound wins. Only when it is null does
                // the column Header serve as the fallback, and with no column the result stays
                // null.
                object result = this.GetValue(DisplayContentProperty);
                if (result != null)
                {
                    return result;
                }
                if (this.Column != null)
                {
                    result = this.Column.Header;
                }

                return result;
            }

            set
            {
                this.SetValue(DisplayContentProperty, value);
            }
        }

        private bool ColumnDataMemberBindingHasValueConverter
        {
            get
            {
                // Only bound columns carry a DataMemberBinding, so any other column type yields
                // false.
                var column = this.Column as GridViewBoundColumnBase;

                return column != null &&
                column.DataMemberBinding != null &&
                column.DataMemberBinding.Converter != null;
            }
        }

        /// <summary>
        /// Copied from the column only when Column is set to a non-null value. It is not refreshed
        /// if the column's own format string changes later, and setting Column to null keeps the
        /// previous value.
        /// </summary>
        internal string EffectiveGroupHeaderFormatString { get; private set; }

        private bool ShouldUseColumnDataMemberBindingValueConverter
        {
            get
            {
                // When GroupMemberPath is set, the converter is not applied to the key. For
                // example, a column with a Converter and an empty GroupMemberPath gets converted
                // keys, while the same column with GroupMemberPath set groups by raw values.
                return this.ColumnDataMemberBindingHasValueConverter && string.IsNullOrEmpty(this.Column.GroupMemberPath);
            }
        }

        IEnumerable<AggregateFunction> IAggregateFunctionsProvider.AggregateFunctions
        {
            get
            {
                return this.GetAggregateFunctions();
            }
        }

        internal override GroupDescription ToGroupDescription()
        {
            // Works only by property name, so the converter and aggregates play no part here. A
            // missing column, or one with no effective group member path, yields null.
            if (this.Column != null && !string.IsNullOrEmpty(this.Column.EffectiveGroupMemberPath))
            {
                return new PropertyGroupDescription() { PropertyName = this.Column.EffectiveGroupMemberPath };
            }

            return null;
        }

        /// <summary>
        /// When implemented in derived class - create the key selector for current <see cref="GroupDescriptorBase"/>.
        /// </summary>
        protected override Expression CreateGroupKeyExpression(ParameterExpression parameterExpression)
        {
            // With no column, the parameter itself becomes the key, so items are grouped by their
            // own value.
            var columnKeyExpression = this.CreateMemberAccessExpression(parameterExpression);

            // The converter call is added only when LiftMemberAccessToNull is on in the builder
            // options. Otherwise the raw member value is the key, even if the binding has a
            // converter.
            if (this.ShouldUseColumnDataMemberBindingValueConverter && this.ExpressionBuilderOptions.LiftMemberAccessToNull)
            {
                return this.CreateValueConverterExpression(columnKeyExpression);
            }

            return columnKeyExpression;
        }

        private static void OnColumnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var descriptor = sender as ColumnGroupDescriptor;
            // Re-hooks handlers and raises change notifications for the new column before its
            // header format string is copied below.
            descriptor.OnColumnChanged(args.OldValue as GridViewColumn, args.NewValue as GridViewColumn);

            var newValue = args.NewValue as GridViewColumn;
            if (newValue != null)
            {
                descriptor.EffectiveGroupHeaderFormatString = newValue.EffectiveGroupHeaderFormatString;
            }
        }

        private static Expression GetConverterValueExpression(Expression memberAccessExpression)
        {
            // Convert takes object, so a value-type member must be boxed explicitly, while a
            // reference type already fits. For example, an int member access becomes Convert(x,
            // typeof(object)).
            if (memberAccessExpression.Type.IsValueType)
            {
                return Expression.Convert(memberAccessExpression, typeof(object));
            }

            return memberAccessExpression;
        }

        private void OnColumnChanged(GridViewColumn oldColumn, GridViewColumn newColumn)
        {
            // Setting Column to null returns early, so handlers on the old column stay attached;
            // a change is still raised so listeners rebuild the grouping.
            if (newColumn == null)
            {
                this.InitializeColumn();
                this.OnPropertyChanged("Column");
                return;
            }

            // Re-evaluation is requested before the handlers move to the new column, and the
            // Column notification follows both.
            this.InitializeColumn();
            this.ReAttachColumnEventHandler(oldColumn, newColumn);
            this.OnPropertyChanged("Column");
        }

        private void InitializeColumn()
        {
            this.InitializeColumnBinding();
        }

        private void InitializeColumnBinding()
        {
            this.ForceDescriptorReEvaluation();
        }

        private void ReAttachColumnEventHandler(GridViewColumn oldColumn, GridViewColumn newColumn)
        {
            if (oldColumn != null)
            {
                oldColumn.PropertyChanged -= this.ColumnPropertyChanged;
                oldColumn.AggregateFunctions.CollectionChanged -= this.ColumnAggregateFunctionsCollectionChanged;
            }

            // oldColumn is null on the first assignment. newColumn is never null here because
            // OnColumnChanged returns earlier for null.
            newColumn.PropertyChanged += this.ColumnPropertyChanged;
            newColumn.AggregateFunctions.CollectionChanged += this.ColumnAggregateFunctionsCollectionChanged;
        }

        private void ColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new DataMemberBinding can add or remove a converter, so the whole descriptor is
            // re-evaluated.
            if (e.PropertyName == "DataMemberBinding")
            {
                this.InitializeColumnBinding();
                return;
            }

            // This is a prefix match, so any property name starting with AggregateFunctions is
            // forwarded unchanged as this descriptor's own notification.
            if (e.PropertyName.StartsWith("AggregateFunctions"))
            {
                this.OnPropertyChanged(e);
                return;
            }

            // GroupMemberPath decides between converted and raw keys, as tested by
            // ShouldUseColumnDataMemberBindingValueConverter, so everything is re-evaluated. All
            // other property names are ignored.
            if (e.PropertyName == "GroupMemberPath")
            {
                this.ForceDescriptorReEvaluation();
            }
        }

        private void ColumnAggregateFunctionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset in the column's aggregate collection is reported as a
            // change of AggregateFunctions.
            this.OnPropertyChanged("AggregateFunctions");
        }

        private Expression CreateMemberAccessExpression(ParameterExpression parameterExpression)
        {
            if (this.Column != null)
            {
                // The column builds the member access with this descriptor's builder options, the
                // same options CreateGroupKeyExpression checks for LiftMemberAccessToNull.
                return this.Column.CreateGroupKeyExpression(parameterExpression, this.ExpressionBuilderOptions);
            }

            return parameterExpression;
        }

        private Expression CreateValueConverterExpression(Expression memberAccessExpression)
        {
            // Only reached when ShouldUseColumnDataMemberBindingValueConverter is true, so the
            // cast result and DataMemberBinding.Converter are non-null here.
            var column = this.Column as GridViewBoundColumnBase;

            // The converter, target type, parameter and culture are captured as constants when the
            // expression is built. Later binding changes only take effect in an expression built
            // after re-evaluation.
            var converterConstantExpression = Expression.Constant(column.DataMemberBinding.Converter);
            var converterValueExpression = GetConverterValueExpression(memberAccessExpression);
            var converterTypeConstantExpression = Expression.Constant(column.DataType, typeof(Type));
            var converterParameterConstantExpression = Expression.Constant(column.DataMemberBinding.ConverterParameter, typeof(object));
            // Falls back to the culture that is current at build time when the binding specifies
            // none.
            var converterCultureConstantExpression = Expression.Constant(column.DataMemberBinding.ConverterCulture ?? CultureInfo.CurrentCulture, typeof(CultureInfo));

            return Expression.Call(converterConstantExpression, ValueConverterConvertMethod, converterValueExpression, converterTypeConstantExpression, converterParameterConstantExpression, converterCultureConstantExpression);
        }

        private void ForceDescriptorReEvaluation()
        {
            // An empty property name signals that all properties changed.
            this.OnPropertyChanged(string.Empty);
        }

        private IEnumerable<AggregateFunction> GetAggregateFunctions()
        {
            if (this.Column != null)
            {
                // Inside a data control, the result holds the aggregates of every GridViewColumn
                // in Columns, not just this column's. A column without a data control supplies
                // only its own list, and no column gives an empty sequence.
                if (this.Column.DataControl != null)
                {
                    IEnumerable<GridViewColumn> columns = this.Column.DataControl.Columns.OfType<GridViewColumn>();
                    // The sequence is lazy and re-enumerated on each iteration, so it reflects the
                    // columns present at enumeration time.
                    return columns.SelectMany(c => c.AggregateFunctions);
                }

                return this.Column.AggregateFunctions;
            }

            return Enumerable.Empty<AggregateFunction>();
        }
    }
}
