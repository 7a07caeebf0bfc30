/*
 * Defines a grid column whose cell values come from evaluating an expression against each data
 * item rather than from a bound property path. The Expression is turned into a lambda over the
 * grid's item type, cached, compiled into an untyped function and optionally wrapped with
 * DataFormatString; changing either property drops both caches and refreshes the cells. The same
 * lambda drives display, clipboard copy, export, grouping, sorting, filtering and distinct-value
 * lists. For grouping, sorting and filtering, an explicit member path hands the work back to the
 * base column's path-based logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Expression = System.Linq.Expressions.Expression;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Data.Expressions;

namespace Telerik.Windows.Controls
{
    public class GridViewExpressionColumn : GridViewColumn, IExportableColumn
    {
        public double ExportedElementWidth
        {
            get
            {
                return this.ActualWidth;
            }
        }

        [TypeConverter(typeof(ExpressionTypeConverter))]
        public Expression Expression
        {
            get
            {
                return (Expression)this.GetValue(ExpressionProperty);
            }
            set
            {
                this.SetValue(ExpressionProperty, value);
            }
        }

        /// <summary>
        /// Shared callback for Expression and DataFormatString. It clears the cached lambda and
        /// function before notifying the cells, so the refreshed cells evaluate with the new
        /// values.
        /// </summary>
        private static void OnExpressionRelatedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewExpressionColumn column = sender as GridViewExpressionColumn;
            column.RefreshDataRelatedProperties();
            column.NotifyPropertyChanged(column, e, UpdateTarget.Cells);
        }

        /// <summary>
        /// Built lazily on the first read and kept until RefreshDataRelatedProperties clears it. A
        /// null result (no grid, no item type or no expression) is not cached, so the next read
        /// tries again.
        /// </summary>
        public LambdaExpression LambdaExpression
        {
            get
            {
                if (this.lambda == null)
                {
                    this.lambda = this.BuildLambdaExpression();
                }
                return this.lambda;
            }
        }

        /// <summary>
        /// Handles three cases: a NodeExpression is converted against the item type, a
        /// LambdaExpression is used as is or given a dataItem parameter, and any other expression
        /// becomes the body of a new one-parameter lambda.
        /// </summary>
        private LambdaExpression BuildLambdaExpression()
        {
            if (this.DataControl == null || this.DataControl.Items.ElementType == null || this.Expression == null)
            {
                return null;
            }
            NodeExpression nodeExpression = this.Expression as NodeExpression;
            if (nodeExpression != null)
            {
                Type elementType = this.DataControl.Items.ElementType;
                object sampleItem = null;
                // For item types compatible with ICustomTypeDescriptor, the first item is passed
                // to the conversion as a sample; when there are no items, none is passed.
                if (elementType != null && elementType.IsCompatibleWith(typeof(ICustomTypeDescriptor)) && this.DataControl.Items.Count > 0)
                {
                    sampleItem = this.DataControl.Items[0];
                }
                return nodeExpression.ToLambda(elementType, sampleItem);
            }
            LambdaExpression lambdaExpression = this.Expression as LambdaExpression;
            if (lambdaExpression != null)
            {
                // A parameterless lambda gets a new dataItem parameter of the item type; its body
                // does not refer to that parameter.
                if (lambdaExpression.Parameters.Count == 0)
                {
                    lambdaExpression = System.Linq.Expressions.Expression.Lambda(lambdaExpression.Body, new ParameterExpression[1]
          {
            System.Linq.Expressions.Expression.Parameter(this.DataControl.Items.ElementType, "dataItem")
          });
                }
                return lambdaExpression;
            }
            return System.Linq.Expressions.Expression.Lambda(this.Expression, new ParameterExpression[1]
      {
        System.Linq.Expressions.Expression.Parameter(this.DataControl.Items.ElementType, "dataItem")
      });
        }

        private void InvalidateLambdaExpression()
        {
            this.lambda = null;
        }

        public string DataFormatString
        {
            get
            {
                return (string)this.GetValue(DataFormatStringProperty);
            }
            set
            {
                this.SetValue(DataFormatStringProperty, value);
            }
        }

        /// <summary>
        /// An explicit group member path takes precedence; otherwise the group key is the
        /// expression's value, rewritten onto the data engine's parameter.
        /// </summary>
        internal override Expression CreateGroupKeyExpression(ParameterExpression parameterExpression, ExpressionBuilderOptions options)
        {
            if (!string.IsNullOrEmpty(this.EffectiveGroupMemberPath))
                return base.CreateGroupKeyExpression(parameterExpression, options);
            else
                return this.GetDataEngineCompatibleExpression(parameterExpression, options);
        }

        /// <summary>
        /// An explicit sort member path takes precedence; otherwise rows sort by the expression's
        /// value.
        /// </summary>
        internal override Expression CreateSortKeyExpression(ParameterExpression parameterExpression, ExpressionBuilderOptions options)
        {
            if (!string.IsNullOrEmpty(this.EffectiveSortMemberPath))
                return base.CreateSortKeyExpression(parameterExpression, options);
            else
                return this.GetDataEngineCompatibleExpression(parameterExpression, options);
        }

        /// <summary>
        /// Returns null when there is no lambda. With LiftMemberAccessToNull, the lambda is wrapped
        /// by NestInTryCatch before its parameter is replaced with the caller's, so the engine gets
        /// an expression over its own parameter.
        /// </summary>
        internal Expression GetDataEngineCompatibleExpression(ParameterExpression parameterExpression, ExpressionBuilderOptions options)
        {
            LambdaExpression lambdaExpression = this.LambdaExpression;
            if (lambdaExpression != null)
            {
                if (options.LiftMemberAccessToNull)
                    lambdaExpression = ExpressionExtensions.NestInTryCatch(lambdaExpression);
                return ParameterRewriter.Rewrite(lambdaExpression, parameterExpression);
            }
            return null;
        }

        public override bool CanGroup()
        {
            return this.IsGroupable;
        }

        public override bool CanSort()
        {
            return this.IsSortable;
        }

        /// <summary>
        /// Compiled once per lambda. With a DataFormatString the function returns the formatted
        /// string instead of the raw value; for example, "{0:N2}" turns 3.14159 into "3.14" under
        /// an English culture.
        /// </summary>
        internal Func<object, object> CachedExpressionFunc
        {
            get
            {
                if (this.cachedExpressionFunc == null)
                {
                    this.cachedExpressionFunc = this.CreateExpressionFunc();
                    if (!string.IsNullOrEmpty(this.DataFormatString))
                        this.cachedExpressionFunc = this.CreateStringFormatFunc(this.cachedExpressionFunc);
                }
                return this.cachedExpressionFunc;
            }
        }

        private Func<object, object> CreateExpressionFunc()
        {
            if (this.LambdaExpression != null)
                return BindingToExpressionHelper.CreateUntypedMemberAccessFunc(this.LambdaExpression);
            return null;
        }

        /// <summary>
        /// Formats with the grid's culture, so the same format string can produce different
        /// separators from culture to culture.
        /// </summary>
        private Func<object, object> CreateStringFormatFunc(Func<object, object> func)
        {
            return item => string.Format(this.DataControl.GetCultureInfo(), this.DataFormatString, new object[1]
      {
        func(item)
      });
        }

        void InvalidateCachedExpressionFunc()
        {
            this.cachedExpressionFunc = null;
        }

        public override void CopyPropertiesFrom(GridViewColumn source)
        {
            base.CopyPropertiesFrom(source);
            GridViewExpressionColumn expressionColumn = source as GridViewExpressionColumn;
            if (expressionColumn == null)
                return;
            this.Expression = expressionColumn.Expression;
            this.DataFormatString = expressionColumn.DataFormatString;
        }

        /// <summary>
        /// Falls back from GroupHeaderFormatString to DataFormatString, then to the plain "{0}"
        /// pattern.
        /// </summary>
        internal override string EffectiveGroupHeaderFormatString
        {
            get
            {
                if (!string.IsNullOrEmpty(this.GroupHeaderFormatString))
                    return this.GroupHeaderFormatString;
                if (!string.IsNullOrEmpty(this.DataFormatString))
                    return this.DataFormatString;
                return "{0}";
            }
        }

        /// <summary>
        /// Only Expression and DataFormatString changes re-evaluate existing cells here; other
        /// column properties are ignored.
        /// </summary>
        protected internal override void RefreshCellElement(FrameworkElement element, DependencyProperty dependencyProperty)
        {
            if (dependencyProperty != GridViewExpressionColumn.ExpressionProperty && dependencyProperty != GridViewExpressionColumn.DataFormatStringProperty)
                return;
            this.RefreshCellContent(element);
        }

        private void RefreshCellContent(FrameworkElement element)
        {
            object dataContext = this.GetDataContext(element);
            object evaluatedValue = this.GetEvaluatedData(dataContext);
            // When evaluation gives null, the cell is cleared.
            TextBlock textBlock = element as TextBlock;
            if (textBlock != null)
            {
                textBlock.Text = evaluatedValue != null ? evaluatedValue.ToString() : string.Empty;
            }
            else
            {
                element.DataContext = evaluatedValue;
            }
        }

        /// <summary>
        /// Uses the element's own DataContext only when it is an instance of the grid's item type;
        /// otherwise it falls back to the parent ContentPresenter's. This is needed because
        /// CreateCellElement and RefreshCellContent replace a templated element's DataContext with
        /// the evaluated value, so the original item has to be found on the presenter.
        /// </summary>
        private object GetDataContext(FrameworkElement element)
        {
            if (element != null)
            {
                if (element.DataContext != null && element.DataContext.GetType().IsCompatibleWith(this.DataControl.Items.ElementType))
                    return element.DataContext;
                ContentPresenter contentPresenter = VisualTreeHelper.GetParent(element) as ContentPresenter;
                if (contentPresenter != null)
                    return contentPresenter.DataContext;
            }
            return null;
        }

        /// <summary>
        /// propertyName is not consulted: any property change on the item re-evaluates the whole
        /// expression for that cell.
        /// </summary>
        internal override void OnDataItemPropertyChanged(GridViewCellBase affectedCell, string propertyName)
        {
            FrameworkElement frameworkElement = affectedCell.Content as FrameworkElement;
            if (frameworkElement == null)
                return;
            this.RefreshCellContent(frameworkElement);
        }

        public override object OnCopyingCellClipboardContent(object item)
        {
            return this.GetEvaluatedData(item);
        }

        /// <summary>
        /// Both caches are rebuilt lazily on next use; the compiled function is created from the
        /// lambda, so both have to be cleared together.
        /// </summary>
        internal override void RefreshDataRelatedProperties()
        {
            this.InvalidateLambdaExpression();
            this.InvalidateCachedExpressionFunc();
            base.RefreshDataRelatedProperties();
        }

        /// <summary>
        /// If the base column yields a templated element, its DataContext becomes the evaluated
        /// value rather than the item. Otherwise a TextBlock is reused from the cell or created,
        /// receives the column's alignment, decorations, wrapping and trimming, and shows the
        /// value's ToString.
        /// </summary>
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            object evaluatedData = this.GetEvaluatedData(dataItem);
            FrameworkElement frameworkElement = base.CreateCellElement(cell, dataItem);
            if (frameworkElement != null)
            {
                frameworkElement.DataContext = evaluatedData;
                return frameworkElement;
            }
            TextBlock textBlock = cell.Content as TextBlock;
            if (textBlock == null)
                textBlock = new TextBlock();
            GridViewPropertyUpdater.UpdateValue(this, textBlock, GridViewColumn.TextAlignmentProperty, TextBlock.TextAlignmentProperty);
            GridViewPropertyUpdater.UpdateValue(this, textBlock, GridViewColumn.TextDecorationsProperty, TextBlock.TextDecorationsProperty);
            GridViewPropertyUpdater.UpdateValue(this, textBlock, GridViewColumn.TextWrappingProperty, TextBlock.TextWrappingProperty);
            GridViewPropertyUpdater.UpdateValue(this, textBlock, GridViewColumn.TextTrimmingProperty, TextBlock.TextTrimmingProperty);
            textBlock.Text = evaluatedData != null ? evaluatedData.ToString() : string.Empty;
            return textBlock;
        }

        /// <summary>
        /// Returns null for a null item, for a missing function, and when evaluation throws any
        /// exception, so a row whose expression throws shows an empty cell.
        /// </summary>
        private object GetEvaluatedData(object dataItem)
        {
            if (this.CachedExpressionFunc == null || dataItem == null)
                return null;
            try
            {
                object value = this.CachedExpressionFunc(dataItem);
                return value;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public object GetValueForItem(object item)
        {
            return this.GetEvaluatedData(item);
        }

        /// <summary>
        /// The parameter is either a data item or an ExportElement marker. For the header marker
        /// the column header is returned; for the footer marker, when aggregates exist, the
        /// formatted results of this column's aggregate functions are joined with commas, skipping
        /// missing results (for example, Sum "150" and Count "3" give "150,3").
        /// </summary>
        public object GetCellContent(object parameter)
        {
            object evaluatedData = this.GetEvaluatedData(parameter);
            if (parameter is ExportElement)
            {
                ExportElement exportElement = (ExportElement)parameter;
                if (exportElement == ExportElement.HeaderCell)
                    evaluatedData = this.Header;
                else if (exportElement == ExportElement.FooterCell && (this.DataControl != null && this.AggregateFunctions != null) && this.AggregateFunctions.Count > 0)
                {
                    AggregateResultCollection aggregateResults = this.DataControl.AggregateResults;
                    if (aggregateResults != null)
                    {
                        IEnumerable<object> results = this.AggregateFunctions.Select(f =>
                        {
                            if (aggregateResults[f.FunctionName] == null)
                                return null;
                            return aggregateResults[f.FunctionName].FormattedValue;
                        });
                        evaluatedData = string.Join(",", results.Where(i => !(i == null)).Select(i => i.ToString()).ToArray());
                    }
                }
            }
            return evaluatedData;
        }

        /// <summary>
        /// Without a filter member path, the values shown for filtering are the raw values
        /// formatted with DataFormatString in the grid's culture.
        /// </summary>
        protected override Func<object, object> FilteringDisplayFunc
        {
            get
            {
                if (string.IsNullOrEmpty(this.FilterMemberPath))
                    return BindingToExpressionHelper.ApplyEffectiveStringFormat(this.DataControl.GetCultureInfo(), this.DataFormatString, IdentityFunc);
                return base.FilteringDisplayFunc;
            }
        }

        /// <summary>
        /// Without a filter member path, the filter compares the lambda's result with the given
        /// value, so filtering works on computed values.
        /// </summary>
        internal override OperatorValueFilterDescriptorBase CreateSimpleFilterDescriptor(object value, FilterOperator filterOperator)
        {
            if (this.EffectiveFilterMemberPath != null)
                return base.CreateSimpleFilterDescriptor(value, filterOperator);
            return (OperatorValueFilterDescriptorBase)new LambdaFilterDescriptor(this.LambdaExpression, filterOperator, value, false);
        }

        /// <summary>
        /// Without a filter member path, a column filter descriptor built on this column's lambda
        /// is returned instead of the path-based one.
        /// </summary>
        public override IColumnFilterDescriptor CreateColumnFilterDescriptor()
        {
            if (this.EffectiveFilterMemberPath != null)
                return base.CreateColumnFilterDescriptor();
            return new LambdaColumnFilterDescriptor(this);
        }

        /// <summary>
        /// Returns an empty sequence when there is no lambda. If composing the query over the
        /// original source throws, the source is copied into a list and the same query is run in
        /// memory.
        /// </summary>
        internal override IEnumerable GetDistinctValuesCore(IQueryable queryableSource, bool filter, int? maximumValueCount)
        {
            if (this.EffectiveFilterMemberPath != null)
                return base.GetDistinctValuesCore(queryableSource, filter, maximumValueCount);
            if (this.LambdaExpression == null)
                return Enumerable.Empty<object>();
            try
            {
                return this.GetDistinctValuesQuery(queryableSource, filter, maximumValueCount);
            }
            catch
            {
                IQueryable listSource = queryableSource.ToIList().AsQueryable();
                return this.GetDistinctValuesQuery(listSource, filter, maximumValueCount);
            }
        }

        private IQueryable GetDistinctValuesQuery(IQueryable source, bool filter, int? maximumValueCount)
        {
            IQueryable queryable = source;
            if (filter)
                queryable = this.FilterDistinctValues(queryable);
            LambdaExpression expression = this.LambdaExpression;
            // NestInTryCatch is applied only for in-memory LINQ providers; other providers get the
            // bare lambda.
            if (source.Provider.IsLinqToObjectsProvider())
                expression = expression.NestInTryCatch();
            queryable = queryable.SelectDistinct(expression);
            queryable = this.SortDistinctValues(queryable);
            // The cap is applied after sorting, so with a value of 5 the query returns the first
            // five distinct values in sort order.
            if (maximumValueCount.HasValue)
                queryable = queryable.Take(maximumValueCount.Value);
            return queryable;
        }

        /// <summary>
        /// Without a filter member path, the filtering type is the static type of the lambda body,
        /// or null when there is no lambda.
        /// </summary>
        internal override void DiscoverFilteringType()
        {
            if (this.EffectiveFilterMemberPath != null)
                base.DiscoverFilteringType();
            else
                this.DiscoveredFilteringType = this.LambdaExpression != null ? this.LambdaExpression.Body.Type : null;
        }

        /// <summary>
        /// A FilterMemberPath change switches filtering between path-based and lambda-based
        /// descriptors, so the existing column filter descriptor is invalidated.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (!(args.PropertyName == "FilterMemberPath"))
                return;
            this.InvalidateColumnFilterDescriptor();
        }

        /// <summary>
        /// Both properties share one change callback. DataFormatString defaults to an empty string,
        /// which counts as no format everywhere it is checked.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty = DependencyPropertyExtensions.Register("Expression", typeof(Expression), typeof(GridViewExpressionColumn), new PropertyMetadata(null, new PropertyChangedCallback(GridViewExpressionColumn.OnExpressionRelatedPropertyChanged)));
        public static readonly DependencyProperty DataFormatStringProperty = DependencyProperty.Register("DataFormatString", typeof(string), typeof(GridViewExpressionColumn), new PropertyMetadata(string.Empty, new PropertyChangedCallback(GridViewExpressionColumn.OnExpressionRelatedPropertyChanged)));
        /// <summary>
        /// Compiled evaluator, wrapped for formatting when DataFormatString is set; it is null
        /// until first use and again after RefreshDataRelatedProperties.
        /// </summary>
        private Func<object, object> cachedExpressionFunc;
        private LambdaExpression lambda;
    }
}
