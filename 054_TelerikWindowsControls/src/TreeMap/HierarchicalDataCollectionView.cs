using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Telerik.Windows.Data;
using System.Collections.Specialized;
using System.Linq.Expressions;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    ///     Represents a collection view that applies the select descriptors eligible for
    ///     the type of each item. Grouping is not applicable to the
    ///     HierarchicalDataCollectionView.
    /// </summary>
    public class HierarchicalDataCollectionView : QueryableCollectionView
    {
        /// <summary>
        ///     Initializes a new instance of the HierarchicalDataCollectionView class.
        /// </summary>
        /// <param name="sourceCollection">The source collection.</param>
        internal HierarchicalDataCollectionView(IEnumerable sourceCollection)
            : base(sourceCollection)
        {
        }

        #region Public properties

        /// <summary>
        /// Determines whether the collection is grouped.
        /// </summary>
        public override bool IsGrouped
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        ///     Handles the source collection changed in the CollectionViewGroupInternal class.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event data.</param>
        internal override void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (!this.IsRefreshDeferred)
            {
                // Counts and projection are refreshed only while refresh is not deferred; changes
                // made during a deferral are left to the refresh that follows.
                this.InvalidatePagingDeterminativeItemCount();
                // The event args are translated into projected items before counting, so listeners
                // see the same objects the view exposes.
                NotifyCollectionChangedEventArgs projectedArgs = this.GetProjectedArguments(args);
                this.UpdateTotalItemCount(projectedArgs);
                this.ProcessCollectionChanged(projectedArgs);
            }
        }

        #endregion

        /// <summary>
        /// Creates the client's view.
        /// </summary>
        /// <returns>The view.</returns>
        protected override IQueryable CreateView()
        {
            if (this.TotalItemCount == 0)
            {
                // With no items the descriptors are still applied, and that call returns the
                // source unchanged.
                return this.ApplySelectDescriptors(this.QueryableSourceCollection);
            }

            IQueryable view = this.QueryableSourceCollection;
            view = this.ApplySelectDescriptors(view);
            return view;
        }

        /// <summary>
        ///     Applies the SelectDescriptors to the specific collection.
        /// </summary>
        /// <param name="queryable">The specific collection.</param>
        /// <returns>If no descriptors are present returns the original collection otherwise
        /// a collection of anonymous objects containing the requested properties.</returns>
        protected override IQueryable ApplySelectDescriptors(IQueryable queryable)
        {
            return this.ApplyStronglyTypedSelectDescriptors(queryable);
        }

        private static SelectDescriptorCollection GetEligibleSelectDescriptors(string typeName, SelectDescriptorCollection selectDescriptors)
        {
            IEnumerable<ISelectDescriptor> typedSelectDescriptors = selectDescriptors.OfType<ITypedSelectDescriptor>().Cast<ISelectDescriptor>();
            // A descriptor is eligible if its TypeName equals the item's short type name or is
            // empty. Descriptors that are not typed always pass.
            IEnumerable<ISelectDescriptor> descriptorsByName = typedSelectDescriptors.Where(c => (c as ITypedSelectDescriptor).TypeName == typeName || string.IsNullOrEmpty((c as ITypedSelectDescriptor).TypeName));
            IEnumerable<ISelectDescriptor> notTyped = selectDescriptors.Except(typedSelectDescriptors);
            IEnumerable<ISelectDescriptor> eligibleDescriptors = descriptorsByName.Concat(notTyped);
            
            // Keeps the original ProjectedType so the filtered set projects into the same record
            // shape.
            SelectDescriptorCollection newCollection = new SelectDescriptorCollection() { ProjectedType = selectDescriptors.ProjectedType };
            newCollection.AddRange(eligibleDescriptors);
            
            return newCollection;
        }

        private IQueryable ApplyStronglyTypedSelectDescriptors(IQueryable queryable)
        {
            // Nothing to project, so the source is returned as is. Note that Count() enumerates
            // the query.
            bool emptyQuery = this.SelectDescriptors.Count == 0 || queryable.Count() == 0;
            if (emptyQuery)
            {
                return queryable;
            }
            
            // Items are grouped by runtime type because each type may have its own descriptors and
            // projected shape.
            var groups = queryable.Cast<object>().GroupBy(c => c.GetType());
            // Filled in source order before projection, so the result keeps the original item
            // order across the type groups. Duplicate items, or items that compare equal, make Add
            // throw.
            Dictionary<object, object> projectedSourceItems = new Dictionary<object, object>();
            foreach (object item in queryable)
            {
                projectedSourceItems.Add(item, null);
            }

            foreach (var group in groups)
            {
                Type type = group.Key;
                SelectDescriptorCollection eligibleSelectDescriptors = HierarchicalDataCollectionView.GetEligibleSelectDescriptors(type.Name, this.SelectDescriptors);
                // Casting to the group's element type lets the select expression bind to that
                // type's members.
                IQueryable sourceQueryable = group.CastToFirstElementType().AsQueryable();
                IQueryable projectedQueryable = sourceQueryable.Select(eligibleSelectDescriptors);

                IList sourceItems = sourceQueryable.ToIList();
                IList projectedItems = projectedQueryable.ToIList();

                // Relies on the projected list having the same length and order as the source list
                // of the group.
                for (int i = 0; i < sourceItems.Count; i++)
                {
                    projectedSourceItems[sourceItems[i]] = projectedItems[i];
                }
            }

            // The projection of each item, in the order the items were first added.
            return projectedSourceItems.Select(c => c.Value).AsQueryable();
        }
    }
}
