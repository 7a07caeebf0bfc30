// Stand-in for the data core's descriptors (Telerik.Windows.Data): filter, sort and group descriptors that build
// LINQ expressions, their collections, and the aggregate functions computed over groups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Expression = System.Linq.Expressions.Expression;
using System.Windows.Data;
using Telerik.Windows.Data.Expressions;

namespace Telerik.Windows.Data
{
    /// <summary>Comparison of a filter.</summary>
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsContainedIn,
        IsNotContainedIn,
        IsNull,
        IsNotNull,
        IsEmpty,
        IsNotEmpty,
    }

    /// <summary>How the filters of a composite filter combine.</summary>
    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    /// <summary>Facts about filter operators.</summary>
    public static class FilterOperatorExtensions
    {
        /// <summary>True for the operators that take no value.</summary>
        public static bool IsUnary(this FilterOperator filterOperator)
        {
            return filterOperator == FilterOperator.IsNull || filterOperator == FilterOperator.IsNotNull
                || filterOperator == FilterOperator.IsEmpty || filterOperator == FilterOperator.IsNotEmpty;
        }
    }

    /// <summary>A field of data, by name.</summary>
    public interface IFieldDescriptor
    {
    }

    /// <summary>A bound field of data.</summary>
    public interface IDataFieldDescriptor : IFieldDescriptor
    {
    }

    /// <summary>A filter: the predicate over one item.</summary>
    public interface IFilterDescriptor : INotifyPropertyChanged
    {
        Expression CreateFilterExpression(Expression instance);
    }

    /// <summary>A sort: the key of one item.</summary>
    public interface ISortDescriptor : INotifyPropertyChanged
    {
        ListSortDirection SortDirection { get; set; }

        Expression CreateSortKeyExpression(ParameterExpression parameterExpression);
    }

    /// <summary>A grouping: the group key of one item.</summary>
    public interface IGroupDescriptor : INotifyPropertyChanged
    {
        ListSortDirection? SortDirection { get; set; }

        object DisplayContent { get; }

        Expression CreateGroupKeyExpression(ParameterExpression parameterExpression);

        void CycleGroupSortDirection();
    }

    /// <summary>A provider of aggregate functions.</summary>
    public interface IAggregateFunctionsProvider
    {
        IEnumerable<AggregateFunction> AggregateFunctions { get; }
    }

    /// <summary>Base of the descriptors: a dependency object with change notification and expression options.</summary>
    public abstract class DescriptorBase : DependencyObject, INotifyPropertyChanged
    {
        private readonly ExpressionBuilderOptions expressionBuilderOptions = new ExpressionBuilderOptions();

        public event PropertyChangedEventHandler PropertyChanged;

        public ExpressionBuilderOptions ExpressionBuilderOptions
        {
            get { return this.expressionBuilderOptions; }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            this.OnPropertyChanged(e.Property.Name);
        }
    }

    /// <summary>Base of the filters; their change notifications can be held back and sent once.</summary>
    public abstract class FilterDescriptorBase : DescriptorBase, IFilterDescriptor, ISuspendNotifications
    {
        private readonly List<string> changedWhileSuspended = new List<string>();
        private int suspendCount;

        public bool NotificationsSuspended
        {
            get { return this.suspendCount > 0; }
        }

        public void SuspendNotifications()
        {
            this.suspendCount++;
        }

        /// <summary>On the last resume, tells each property changed meanwhile once, in the order they first changed.</summary>
        public void ResumeNotifications()
        {
            if (this.suspendCount > 0 && --this.suspendCount == 0)
            {
                var changed = this.changedWhileSuspended.ToList();
                this.changedWhileSuspended.Clear();
                foreach (var propertyName in changed)
                {
                    this.OnPropertyChanged(propertyName);
                }
            }
        }

        public virtual Expression CreateFilterExpression(Expression instance)
        {
            var parameter = instance as ParameterExpression ?? Expression.Parameter(instance.Type, "item");
            return this.CreateFilterExpression(parameter);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (!this.NotificationsSuspended)
            {
                base.OnPropertyChanged(args);
            }
            else if (!this.changedWhileSuspended.Contains(args.PropertyName))
            {
                this.changedWhileSuspended.Add(args.PropertyName);
            }
        }

        protected virtual Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            return Expression.Constant(true);
        }
    }

    /// <summary>A filter that compares one value with an operator.</summary>
    public abstract class OperatorValueFilterDescriptorBase : FilterDescriptorBase
    {
        /// <summary>The value of a filter that has no value yet (the filter is then inactive).</summary>
        public static readonly object UnsetValue = new object();

        private FilterOperator filterOperator;
        private object value = UnsetValue;
        private bool isCaseSensitive;

        public FilterOperator Operator
        {
            get { return this.filterOperator; }
            set { this.filterOperator = value; this.OnPropertyChanged("Operator"); }
        }

        public object Value
        {
            get { return this.value; }
            set { this.value = value; this.OnPropertyChanged("Value"); }
        }

        public bool IsCaseSensitive
        {
            get { return this.isCaseSensitive; }
            set { this.isCaseSensitive = value; this.OnPropertyChanged("IsCaseSensitive"); }
        }

        /// <summary>Gets the type of the compared member.</summary>
        public virtual Type DataType
        {
            get { return typeof(object); }
        }

        /// <summary>Gets a value indicating whether the filter takes part (its value is set, or its operator takes none).</summary>
        public bool IsActive
        {
            get { return this.Operator.IsUnary() || this.Value != UnsetValue; }
        }

        /// <summary>A copy with the same operator, value and case sensitivity.</summary>
        public OperatorValueFilterDescriptorBase Copy()
        {
            var copy = (OperatorValueFilterDescriptorBase)this.MemberwiseClone();
            return copy;
        }

        /// <summary>The member the filter reads from an item.</summary>
        protected abstract Expression CreateMemberExpression(Expression instance);

        public override Expression CreateFilterExpression(Expression instance)
        {
            if (!this.IsActive)
            {
                return Expression.Constant(true);
            }

            return FilterExpressionBuilder.Compare(this.CreateMemberExpression(instance), this.Operator, this.Value, this.IsCaseSensitive);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", this.Operator, this.Value == UnsetValue ? string.Empty : this.Value);
        }
    }

    /// <summary>A filter on a named member.</summary>
    public class FilterDescriptor : OperatorValueFilterDescriptorBase
    {
        private string member;
        private Type memberType;

        public FilterDescriptor()
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
            : this(member, filterOperator, filterValue, false, null)
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue, bool isCaseSensitive, Type memberType)
        {
            this.member = member;
            this.Operator = filterOperator;
            this.Value = filterValue;
            this.IsCaseSensitive = isCaseSensitive;
            this.memberType = memberType;
        }

        public string Member
        {
            get { return this.member; }
            set { this.member = value; this.OnPropertyChanged("Member"); }
        }

        public Type MemberType
        {
            get { return this.memberType; }
            set { this.memberType = value; this.OnPropertyChanged("MemberType"); }
        }

        public override Type DataType
        {
            get { return this.MemberType ?? typeof(object); }
        }

        protected override Expression CreateMemberExpression(Expression instance)
        {
            return MemberAccessExpressionBuilderBase.MemberAccess(instance, this.Member, this.MemberType, this.ExpressionBuilderOptions);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", this.Member, base.ToString());
        }
    }

    /// <summary>Filters combined with a logical operator.</summary>
    public interface ICompositeFilterDescriptor : IFilterDescriptor
    {
        FilterDescriptorCollection FilterDescriptors { get; }

        FilterCompositionLogicalOperator LogicalOperator { get; set; }
    }

    /// <summary>Filters combined with And or Or.</summary>
    public class CompositeFilterDescriptor : FilterDescriptorBase, ICompositeFilterDescriptor
    {
        private readonly FilterDescriptorCollection filterDescriptors = new FilterDescriptorCollection();
        private FilterCompositionLogicalOperator logicalOperator;

        public CompositeFilterDescriptor()
        {
            this.filterDescriptors.CollectionChanged += (s, e) => this.OnPropertyChanged("FilterDescriptors");
            this.filterDescriptors.ItemChanged += (s, e) => this.OnPropertyChanged("FilterDescriptors");
        }

        public FilterDescriptorCollection FilterDescriptors
        {
            get { return this.filterDescriptors; }
        }

        public FilterCompositionLogicalOperator LogicalOperator
        {
            get { return this.logicalOperator; }
            set { this.logicalOperator = value; this.OnPropertyChanged("LogicalOperator"); }
        }

        public override Expression CreateFilterExpression(Expression instance)
        {
            Expression result = null;
            foreach (var descriptor in this.FilterDescriptors)
            {
                var part = descriptor.CreateFilterExpression(instance);
                result = result == null ? part : (this.LogicalOperator == FilterCompositionLogicalOperator.And ? Expression.AndAlso(result, part) : Expression.OrElse(result, part));
            }

            return result ?? Expression.Constant(true);
        }

        public override string ToString()
        {
            return string.Join(" " + this.LogicalOperator + " ", this.FilterDescriptors.Select(f => "(" + f + ")"));
        }
    }

    /// <summary>Filters of a view. A filter is found by reference, as dependency objects compare (Mono's WindowsBase
    /// throws from DependencyObject.Equals).</summary>
    public class FilterDescriptorCollection : ObservableItemCollection<IFilterDescriptor>
    {
        public new bool Contains(IFilterDescriptor item)
        {
            return this.Any(d => ReferenceEquals(d, item));
        }

        public new bool Remove(IFilterDescriptor item)
        {
            int index = this.TakeWhile(d => !ReferenceEquals(d, item)).Count();
            if (index == this.Count)
            {
                return false;
            }

            this.RemoveAt(index);
            return true;
        }
    }

    /// <summary>The filters of a view, combined with a logical operator (And by default).</summary>
    public class CompositeFilterDescriptorCollection : FilterDescriptorCollection, ICompositeFilterDescriptor
    {
        private FilterCompositionLogicalOperator logicalOperator;

        public FilterCompositionLogicalOperator LogicalOperator
        {
            get { return this.logicalOperator; }
            set { this.logicalOperator = value; this.OnPropertyChanged(new PropertyChangedEventArgs("LogicalOperator")); }
        }

        /// <summary>The collection itself: it is the root composite of a view's filters.</summary>
        FilterDescriptorCollection ICompositeFilterDescriptor.FilterDescriptors
        {
            get { return this; }
        }

        public Expression CreateFilterExpression(Expression instance)
        {
            Expression result = null;
            foreach (var descriptor in this)
            {
                var part = descriptor.CreateFilterExpression(instance);
                result = result == null ? part : (this.LogicalOperator == FilterCompositionLogicalOperator.And ? Expression.AndAlso(result, part) : Expression.OrElse(result, part));
            }

            return result ?? Expression.Constant(true);
        }
    }

    /// <summary>A filter given as a typed predicate.</summary>
    public class FilterDescriptor<T> : FilterDescriptorBase
    {
        private Expression<Func<T, bool>> filteringExpression;

        public Expression<Func<T, bool>> FilteringExpression
        {
            get { return this.filteringExpression; }
            set { this.filteringExpression = value; this.OnPropertyChanged("FilteringExpression"); }
        }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            if (this.filteringExpression == null)
            {
                return Expression.Constant(true);
            }

            return Telerik.Windows.Data.Expressions.ParameterRewriter.Rewrite(this.filteringExpression, parameterExpression);
        }
    }

    /// <summary>Base of the sort descriptors.</summary>
    public abstract class SortDescriptorBase : DescriptorBase, ISortDescriptor
    {
        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register(
            "SortDirection", typeof(ListSortDirection), typeof(SortDescriptorBase), new PropertyMetadata(ListSortDirection.Ascending));

        public ListSortDirection SortDirection
        {
            get { return (ListSortDirection)this.GetValue(SortDirectionProperty); }
            set { this.SetValue(SortDirectionProperty, value); }
        }

        Expression ISortDescriptor.CreateSortKeyExpression(ParameterExpression parameterExpression)
        {
            return this.CreateSortKeyExpression(parameterExpression);
        }

        /// <summary>The sort key of an item: by default the item itself.</summary>
        protected virtual Expression CreateSortKeyExpression(ParameterExpression parameterExpression)
        {
            return parameterExpression;
        }

        internal virtual SortDescription? ToSortDescription()
        {
            return null;
        }
    }

    /// <summary>A sort on a named member.</summary>
    public class SortDescriptor : SortDescriptorBase
    {
        public static readonly DependencyProperty MemberProperty = DependencyProperty.Register("Member", typeof(string), typeof(SortDescriptor));

        public string Member
        {
            get { return (string)this.GetValue(MemberProperty); }
            set { this.SetValue(MemberProperty, value); }
        }

        protected override Expression CreateSortKeyExpression(ParameterExpression parameterExpression)
        {
            return MemberAccessExpressionBuilderBase.MemberAccess(parameterExpression, this.Member, null, this.ExpressionBuilderOptions);
        }

        internal override SortDescription? ToSortDescription()
        {
            return new SortDescription(this.Member, this.SortDirection);
        }
    }

    /// <summary>Base of the group descriptors.</summary>
    public abstract class GroupDescriptorBase : DescriptorBase, IGroupDescriptor
    {
        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register(
            "SortDirection", typeof(ListSortDirection?), typeof(GroupDescriptorBase), new PropertyMetadata(ListSortDirection.Ascending));

        public static readonly DependencyProperty DisplayContentProperty = DependencyProperty.Register(
            "DisplayContent", typeof(object), typeof(GroupDescriptorBase));

        public ListSortDirection? SortDirection
        {
            get { return (ListSortDirection?)this.GetValue(SortDirectionProperty); }
            set { this.SetValue(SortDirectionProperty, value); }
        }

        public virtual object DisplayContent
        {
            get { return this.GetValue(DisplayContentProperty); }
            set { this.SetValue(DisplayContentProperty, value); }
        }

        Expression IGroupDescriptor.CreateGroupKeyExpression(ParameterExpression parameterExpression)
        {
            return this.CreateGroupKeyExpression(parameterExpression);
        }

        /// <summary>Ascending, then descending, then ascending again.</summary>
        public void CycleGroupSortDirection()
        {
            this.SortDirection = this.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        }

        protected abstract Expression CreateGroupKeyExpression(ParameterExpression parameterExpression);

        internal virtual GroupDescription ToGroupDescription()
        {
            return null;
        }
    }

    /// <summary>A grouping on a named member.</summary>
    public class GroupDescriptor : GroupDescriptorBase, IAggregateFunctionsProvider
    {
        public static readonly DependencyProperty MemberProperty = DependencyProperty.Register("Member", typeof(string), typeof(GroupDescriptor));

        private readonly AggregateFunctionCollection aggregateFunctions = new AggregateFunctionCollection();

        public string Member
        {
            get { return (string)this.GetValue(MemberProperty); }
            set { this.SetValue(MemberProperty, value); }
        }

        public Type MemberType { get; set; }

        public AggregateFunctionCollection AggregateFunctions
        {
            get { return this.aggregateFunctions; }
        }

        IEnumerable<AggregateFunction> IAggregateFunctionsProvider.AggregateFunctions
        {
            get { return this.aggregateFunctions; }
        }

        public override object DisplayContent
        {
            get { return base.DisplayContent ?? this.Member; }
            set { base.DisplayContent = value; }
        }

        protected override Expression CreateGroupKeyExpression(ParameterExpression parameterExpression)
        {
            return MemberAccessExpressionBuilderBase.MemberAccess(parameterExpression, this.Member, this.MemberType, this.ExpressionBuilderOptions);
        }

        internal override GroupDescription ToGroupDescription()
        {
            return new PropertyGroupDescription(this.Member);
        }
    }

    /// <summary>Sorts of a view.</summary>
    public class SortDescriptorCollection : ObservableItemCollection<ISortDescriptor>
    {
    }

    /// <summary>A projection of an item to one member of the projected item.</summary>
    public interface ISelectDescriptor
    {
        Type ProjectedMemberType { get; }

        string ProjectedMemberName { get; }

        Expression CreateSelectExpression(Expression instance);
    }

    /// <summary>The projections of a view and the type the items are projected to.</summary>
    public class SelectDescriptorCollection : RadObservableCollection<ISelectDescriptor>
    {
        public Type ProjectedType { get; set; }
    }

    /// <summary>Groupings of a view.</summary>
    public class GroupDescriptorCollection : ObservableItemCollection<IGroupDescriptor>
    {
    }

    /// <summary>An aggregate computed over the items of a group.</summary>
    public abstract class AggregateFunction : INotifyPropertyChanged
    {
        private string functionName;
        private string caption;
        private string resultFormatString;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the name the result is looked up by (unique per function by default).</summary>
        public string FunctionName
        {
            get { return this.functionName ?? (this.functionName = this.GetType().Name + "_" + this.GetHashCode()); }
            set { this.functionName = value; this.OnPropertyChanged("FunctionName"); }
        }

        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; this.OnPropertyChanged("Caption"); }
        }

        public string ResultFormatString
        {
            get { return this.resultFormatString; }
            set { this.resultFormatString = value; this.OnPropertyChanged("ResultFormatString"); }
        }

        /// <summary>Computes the aggregate over the items.</summary>
        public abstract object Calculate(IEnumerable items);

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>An aggregate over the values of one field of the items.</summary>
    public abstract class EnumerableSelectorAggregateFunction : AggregateFunction
    {
        private string sourceField;
        private Type sourceFieldType;

        public string SourceField
        {
            get { return this.sourceField; }
            set { this.sourceField = value; this.OnPropertyChanged("SourceField"); }
        }

        public Type SourceFieldType
        {
            get { return this.sourceFieldType; }
            set { this.sourceFieldType = value; this.OnPropertyChanged("SourceFieldType"); }
        }

        /// <summary>Computes the aggregate over the field values.</summary>
        protected abstract object Aggregate(IEnumerable<object> values);

        public override object Calculate(IEnumerable items)
        {
            var values = items.Cast<object>().Select(item => string.IsNullOrEmpty(this.SourceField) ? item : ObjectDataBinder.GetValue(item, this.SourceField));
            return this.Aggregate(values);
        }
    }

    /// <summary>The number of items.</summary>
    public class CountFunction : AggregateFunction
    {
        public override object Calculate(IEnumerable items)
        {
            return items.Cast<object>().Count();
        }
    }

    /// <summary>The sum of a field.</summary>
    public class SumFunction : EnumerableSelectorAggregateFunction
    {
        protected override object Aggregate(IEnumerable<object> values)
        {
            // This stub always returns a decimal, converting each non-null value with
            // Convert.ToDecimal and skipping nulls. The data core's SumFunction sums the field
            // through Enumerable.Sum instead, so its result has the field's own numeric type: an
            // int field gives an int, not a decimal.
            return values.Where(v => v != null).Sum(v => System.Convert.ToDecimal(v, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Aggregate functions.</summary>
    public class AggregateFunctionCollection : ObservableItemCollection<AggregateFunction>
    {
    }

    /// <summary>The result of an aggregate function.</summary>
    public class AggregateResult : INotifyPropertyChanged
    {
        public AggregateResult(object value, AggregateFunction function)
        {
            this.Value = value;
            this.Function = function;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Value { get; private set; }

        public AggregateFunction Function { get; private set; }

        public string FunctionName
        {
            get { return this.Function.FunctionName; }
        }

        public string Caption
        {
            get { return this.Function.Caption; }
        }

        /// <summary>The value in the function's format.</summary>
        public object FormattedValue
        {
            get
            {
                if (string.IsNullOrEmpty(this.Function.ResultFormatString))
                {
                    return this.Value;
                }

                return string.Format(CultureInfo.CurrentCulture, this.Function.ResultFormatString, this.Value);
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}{1}", this.Caption, this.FormattedValue);
        }

        internal void RaiseChanged()
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }

    /// <summary>Aggregate results, found by function name.</summary>
    public class AggregateResultCollection : System.Collections.ObjectModel.Collection<AggregateResult>
    {
        public AggregateResult this[string functionName]
        {
            get { return this.FirstOrDefault(r => r.FunctionName == functionName); }
        }

        /// <summary>Computes each function over the items.</summary>
        public static AggregateResultCollection Calculate(IEnumerable<AggregateFunction> functions, IEnumerable items)
        {
            var result = new AggregateResultCollection();
            var list = items.Cast<object>().ToList();
            foreach (var function in functions)
            {
                result.Add(new AggregateResult(function.Calculate(list), function));
            }

            return result;
        }
    }

    /// <summary>Reads and writes values through property paths.</summary>
    public static class ObjectDataBinder
    {
        public static object GetValue(object item, string propertyPath)
        {
            if (item == null || string.IsNullOrEmpty(propertyPath))
            {
                return item;
            }

            object current = item;
            foreach (var part in propertyPath.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }

                var property = TypeDescriptor.GetProperties(current).Find(part, false);
                if (property == null)
                {
                    var info = current.GetType().GetProperty(part);
                    if (info == null)
                    {
                        return null;
                    }

                    current = info.GetValue(current, null);
                }
                else
                {
                    current = property.GetValue(current);
                }
            }

            return current;
        }

        /// <summary>The value the binding gives for the item.</summary>
        public static object GetValue(object item, BindingBase binding)
        {
            if (binding == null)
            {
                return item;
            }

            var evaluator = new BindingEvaluator { DataContext = item };
            BindingOperations.SetBinding(evaluator, BindingEvaluator.ValueProperty, binding);
            var value = evaluator.GetValue(BindingEvaluator.ValueProperty);
            BindingOperations.ClearBinding(evaluator, BindingEvaluator.ValueProperty);
            return value;
        }

        /// <summary>Sets the value at the binding's path on the item.</summary>
        public static void SetValue(object item, BindingBase binding, object value)
        {
            var single = binding as Binding;
            if (single != null && single.Path != null)
            {
                SetValue(item, single.Path.Path, value);
            }
        }

        public static void SetValue(object item, string propertyPath, object value)
        {
            if (item == null || string.IsNullOrEmpty(propertyPath))
            {
                return;
            }

            int last = propertyPath.LastIndexOf('.');
            object owner = last < 0 ? item : GetValue(item, propertyPath.Substring(0, last));
            string name = last < 0 ? propertyPath : propertyPath.Substring(last + 1);
            if (owner == null)
            {
                return;
            }

            var property = TypeDescriptor.GetProperties(owner).Find(name, false);
            if (property != null)
            {
                property.SetValue(owner, ConvertTo(value, property.PropertyType));
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            var target = Nullable.GetUnderlyingType(type) ?? type;
            var converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(value.GetType()))
            {
                return converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
            }

            return System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Evaluates a binding against an item.</summary>
    internal sealed class BindingEvaluator : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(BindingEvaluator));
    }

    /// <summary>Builds the comparison of a filter.</summary>
    internal static class FilterExpressionBuilder
    {
        public static Expression Compare(Expression member, FilterOperator filterOperator, object value, bool isCaseSensitive)
        {
            switch (filterOperator)
            {
                case FilterOperator.IsNull:
                    return IsNull(member);
                case FilterOperator.IsNotNull:
                    return Expression.Not(IsNull(member));
                case FilterOperator.IsEmpty:
                    return Expression.Equal(ToText(member, true), Expression.Constant(string.Empty));
                case FilterOperator.IsNotEmpty:
                    return Expression.NotEqual(ToText(member, true), Expression.Constant(string.Empty));
            }

            var compare = Expression.Call(
                typeof(FilterExpressionBuilder).GetMethod("Evaluate", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic),
                Expression.Convert(member, typeof(object)),
                Expression.Constant(filterOperator),
                Expression.Constant(value, typeof(object)),
                Expression.Constant(isCaseSensitive));
            return compare;
        }

        private static Expression IsNull(Expression member)
        {
            if (member.Type.IsValueType && Nullable.GetUnderlyingType(member.Type) == null)
            {
                return Expression.Constant(false);
            }

            return Expression.Equal(member, Expression.Constant(null, member.Type));
        }

        private static Expression ToText(Expression member, bool nullAsEmpty)
        {
            var asObject = Expression.Convert(member, typeof(object));
            return Expression.Coalesce(Expression.Call(typeof(System.Convert).GetMethod("ToString", new[] { typeof(object) }), asObject), Expression.Constant(string.Empty));
        }

        // Called from the compiled filter: compares an item's value with the filter value.
        internal static bool Evaluate(object itemValue, FilterOperator filterOperator, object filterValue, bool isCaseSensitive)
        {
            var comparison = isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            switch (filterOperator)
            {
                case FilterOperator.StartsWith:
                case FilterOperator.EndsWith:
                case FilterOperator.Contains:
                case FilterOperator.DoesNotContain:
                case FilterOperator.IsContainedIn:
                case FilterOperator.IsNotContainedIn:
                    {
                        string text = System.Convert.ToString(itemValue, CultureInfo.CurrentCulture) ?? string.Empty;
                        string part = System.Convert.ToString(filterValue, CultureInfo.CurrentCulture) ?? string.Empty;
                        switch (filterOperator)
                        {
                            case FilterOperator.StartsWith: return text.StartsWith(part, comparison);
                            case FilterOperator.EndsWith: return text.EndsWith(part, comparison);
                            case FilterOperator.Contains: return text.IndexOf(part, comparison) >= 0;
                            case FilterOperator.DoesNotContain: return text.IndexOf(part, comparison) < 0;
                            case FilterOperator.IsContainedIn: return part.IndexOf(text, comparison) >= 0;
                            default: return part.IndexOf(text, comparison) < 0;
                        }
                    }
            }

            int? order = CompareValues(itemValue, filterValue, isCaseSensitive);
            switch (filterOperator)
            {
                case FilterOperator.IsEqualTo: return order == 0;
                case FilterOperator.IsNotEqualTo: return order != 0;
                case FilterOperator.IsLessThan: return order < 0;
                case FilterOperator.IsLessThanOrEqualTo: return order <= 0;
                case FilterOperator.IsGreaterThan: return order > 0;
                case FilterOperator.IsGreaterThanOrEqualTo: return order >= 0;
            }

            return false;
        }

        private static int? CompareValues(object left, object right, bool isCaseSensitive)
        {
            if (left == null || right == null)
            {
                return left == null && right == null ? 0 : null;
            }

            if (left is string || right is string)
            {
                return string.Compare(System.Convert.ToString(left, CultureInfo.CurrentCulture), System.Convert.ToString(right, CultureInfo.CurrentCulture), isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
            }

            if (left.GetType() != right.GetType())
            {
                try
                {
                    right = left.GetType().IsEnum ? Enum.Parse(left.GetType(), right.ToString()) : System.Convert.ChangeType(right, left.GetType(), CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
                {
                    return null;
                }
            }

            var comparable = left as IComparable;
            return comparable != null ? comparable.CompareTo(right) : (left.Equals(right) ? 0 : null);
        }
    }
}
