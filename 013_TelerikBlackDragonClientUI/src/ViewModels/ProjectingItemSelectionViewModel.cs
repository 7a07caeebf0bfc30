/*
 * Exposes an item-selection view model's items as ProjectionObject rows. The nested collection
 * view projects each T through an expression built from its select descriptors, then filters,
 * sorts, groups and pages the projections. CreateCollectionView fills those descriptors. The
 * selection is stored as a T in the base class, and ProjectedSelectedItem converts between that T
 * and its projection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.BlackDragon.Client.UI.Data;
using Telerik.BlackDragon.Client.UI.ViewModels.Projections;
using Telerik.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public class ProjectingItemSelectionViewModel<T> : ItemSelectionViewModel<T>
    {
        /// <summary>
        /// Collection view whose items are ProjectionObject wrappers rather than T, so filter, sort
        /// and group descriptors work against the projected properties.
        /// </summary>
        private class ProjectingQueryableCollectionView : QueryableCollectionView
        {
            private IQueryable sourceQueryable;

            public override IQueryable QueryableSourceCollection
            {
                // Built once from SourceCollection and cached; later reads reuse the same
                // queryable.
                get { return this.sourceQueryable ?? (this.sourceQueryable = this.SourceCollection.AsQueryable()); }
            }

            internal SelectDescriptorCollection SelectDescriptors
            {
                get { return QueryableCollectionViewExtensions.GetSelectDescriptors(this); }
            }

            internal ProjectingQueryableCollectionView(IEnumerable source)
                : base(source, typeof(ProjectionObject))
            {
                this.SelectDescriptors.ProjectedType = typeof(ProjectionObject);
            }

            protected override IQueryable CreateView()
            {
                // With no items only the projection is applied; otherwise the projected queryable
                // goes through filtering, sorting, grouping and paging in that order, so every
                // later step sees ProjectionObject elements.
                if (this.TotalItemCount != 0)
                {
                    return (
                        this.ApplySelectDescriptors(this.QueryableSourceCollection)
                            .Where(this.FilterDescriptors)
                            .Sort(this.SortDescriptors)
                            .GroupBy(this.GroupDescriptors)
                            .Page(this.PageIndex, this.PageSize));
                }

                return this.ApplySelectDescriptors(this.QueryableSourceCollection);
            }

            protected override IQueryable ApplySelectDescriptors(IQueryable queryable)
            {
                // Lazy sequence: it is enumerated again each time a ProjectionObject is
                // constructed, because that constructor calls ToArray on it.
                var properties =
                    this.SelectDescriptors.Select(s => new ProjectionPropertyDecriptor(s, typeof(T)));

                // Apply a manual piecewise select using the non-public constructor of the projection object.
                // http://stackoverflow.com/questions/798084/linq-to-entities-manual-piecewise-select
                var sourceExp = Expression.Parameter(typeof(T), "o");
                // Finds the internal (object, IEnumerable<ProjectionPropertyDecriptor>)
                // constructor; if no such constructor exists GetConstructor returns null and
                // Expression.New throws.
                var constructor =
                    typeof(ProjectionObject).GetConstructor(
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        new[] {typeof(object), typeof(IEnumerable<ProjectionPropertyDecriptor>)}, null);

                // Builds the body of o => new ProjectionObject((object)o, holder.properties),
                // where the descriptor sequence is read from a field of a constant holder object
                // instead of being embedded as a constant itself.
                var projection = Expression.New(constructor,
                    Expression.Convert(sourceExp, typeof(object)),
                    Expression.Field(Expression.Constant(new HelperAutoGenClass {properties = properties}),
                        typeof (HelperAutoGenClass).GetField(
                            "properties",
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static |
                            BindingFlags.Instance)));                

                // Convert collection to typed version and apply the select.
                return queryable.Cast<T>().Select(Expression.Lambda<Func<T, ProjectionObject>>(projection, new[] {sourceExp}));
            }

            protected override void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);

                // IsEmpty depends on the item count, so bindings on it are told to refresh
                // whenever TotalItemCount changes.
                if (e.PropertyName == "TotalItemCount")
                {
                    OnPropertyChanged("IsEmpty");
                }
            }
        }

        private class HelperAutoGenClass
        {
            public IEnumerable<ProjectionPropertyDecriptor> properties; 
        }


        /// <summary>
        /// Selected item as seen in the projected view; the base class keeps the underlying T.
        /// </summary>
        public object ProjectedSelectedItem
        {
            get
            {
                // Returns null when the selected item is not in the view, and throws if more than
                // one projection in the view wraps it.
                return this.GetProjectionObject(this.SelectedItem);
            }
            set
            {
                // Accepts either a T or a ProjectionObject; for example setting a projection whose
                // source is item A stores A as SelectedItem, while any other value stores
                // default(T).
                base.SelectedItem = GetObject((dynamic)value);
                this.RaisePropertyChanged("ProjectedSelectedItem");
            }
        }

        protected ProjectionObject GetProjectionObject(T item)
        {
            return this.GetProjectionObjects().SingleOrDefault(p => object.Equals(p.ProjectionSource, item));
        }

        protected virtual bool AutoGenerateProjections
        {
            get { return false; }
        }

        protected new QueryableCollectionView ItemsView
        {
            get
            {
                // NOTE: Creating views in descendent classes could create an exception here.
                return (QueryableCollectionView)base.ItemsView;
            }
        }

        /// <summary>
        /// Maps back to the source item: a T is returned as is, a ProjectionObject yields its
        /// source cast to T, anything else (including null) yields default(T).
        /// </summary>
        protected static T GetObject(object projection)
        {
            if (projection is T)
            {
                return (T)projection;
            }

            var projectionObject = projection as ProjectionObject;
            if (projectionObject != null)
            {
                return (T)projectionObject.ProjectionSource;
            }

            return default(T);
        }

        protected static SelectDescriptor<T> Project<TProjection>(Expression<Func<T,TProjection>> selector)
        {
            return SelectDescriptor<T>.Project(selector);
        }

        protected virtual IEnumerable<SelectDescriptor<T>> GetProjections()
        {
            return Enumerable.Empty<SelectDescriptor<T>>();
        }

        protected override System.ComponentModel.ICollectionView CreateCollectionView(IEnumerable source)
        {
            var collectionView = new ProjectingQueryableCollectionView(source);
            if (this.AutoGenerateProjections)
            {
                collectionView.SelectDescriptors.AddRange(
                    GetAutoGeneratedProjections());
            }
            collectionView.SelectDescriptors.AddRange(this.GetProjections());
            return collectionView;
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);
            this.RaisePropertyChanged(() => this.ProjectedSelectedItem);
        }

        private IEnumerable<ProjectionObject> GetProjectionObjects()
        {
            // Flattens the top level of the view, which may hold projections or groups when group
            // descriptors are set.
            return ItemsView.Cast<object>().SelectMany(this.GetProjectionObjects);
        }

        private IEnumerable<ProjectionObject> GetProjectionObjects(object @object)
        {
            var projectionObject = @object as ProjectionObject;
            if (projectionObject != null)
            {
                return new[] {projectionObject};
            }

            var group = @object as IGroup;
            if (group != null)
            {
                // Recurses into group items, so nested groups of any depth are flattened; any
                // other element contributes nothing.
                return group.Items.Cast<object>().SelectMany(this.GetProjectionObjects);
            }

            return Enumerable.Empty<ProjectionObject>();
        }

        private static IEnumerable<ISelectDescriptor> GetAutoGeneratedProjections()
        {
            // One descriptor per public instance property of T, each with the lambda p =>
            // p.Property over its own parameter; a T with Id and Name yields two descriptors.
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(prop => new {prop, param = Expression.Parameter(typeof(T))})
                .Select(
                    d =>
                        new
                        {
                            d.prop,
                            d.param,
                            memberAccess = Expression.Property(d.param, d.prop)
                        })
                .Select(
                    d =>
                        new
                        {
                            d.prop,
                            d.param,
                            d.memberAccess,
                            lambda =
                              Expression.Lambda(
                                  d.memberAccess,
                                  d.param)
                        })
                .Select(
                    d =>
                        new SelectDescriptor<T>(d.lambda));
        }

    }

}
