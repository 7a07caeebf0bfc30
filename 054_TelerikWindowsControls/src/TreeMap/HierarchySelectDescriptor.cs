using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// A <see cref="TypedSelectDescriptor"/> which provides the means to select nested descriptors.
    /// </summary>
    public class HierarchySelectDescriptor : TypedSelectDescriptor
    {
        /// <summary>
        /// Resolved once by reflection: the internal constructor of HierarchicalDataCollectionView
        /// that takes an IEnumerable.
        /// </summary>
        private static readonly ConstructorInfo constructor;
        private static readonly MemberInfo selectDescriptorsMember;

        static HierarchySelectDescriptor()
        {
            Type[] validArguments = new Type[] { typeof(IEnumerable) };
            BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
            constructor = typeof(HierarchicalDataCollectionView).GetConstructor(bindingFlags, null, validArguments, null);
            // First() throws during type initialization if no non-public instance member with this
            // name exists.
            selectDescriptorsMember = typeof(HierarchicalDataCollectionView).GetMember("SelectDescriptors", bindingFlags).First();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchySelectDescriptor"/> class.
        /// </summary>
        public HierarchySelectDescriptor()
        {
            // The projected Children member is typed as IEnumerable because a collection view is
            // built in its place.
            this.ProjectedMemberType = typeof(IEnumerable);
        }

        /// <summary>
        /// Gets or sets the select descriptors.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the select descriptors.")]
        public SelectDescriptorCollection SelectDescriptors
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the <see cref="Expression"/> that will be used to select the value of a nested collection of a given item.
        /// </summary>
        /// <param name="instance">An <see cref="Expression"/> to access the object that contains the nested 
        /// hierarchical children collection.</param>
        /// <returns>The resulting <see cref="Expression"/>.</returns>
        public override Expression CreateSelectExpression(Expression instance)
        {
            // Reads the children member named by SourceMemberName from the item.
            Expression sourceMemberAccessExpression = base.CreateSelectExpression(instance);

            NewExpression newViewExpression = Expression.New(constructor, sourceMemberAccessExpression);
            MemberBinding selectDescriptorsBinding = 
                Expression.Bind(selectDescriptorsMember, Expression.Constant(this.SelectDescriptors));
            MemberInitExpression memberInitExpression = 
                Expression.MemberInit(newViewExpression, selectDescriptorsBinding);

            // A null children collection becomes an empty view instead of null, so consumers can
            // always enumerate Children.
            BinaryExpression isNullExpression = Expression.Equal(sourceMemberAccessExpression, Expression.Constant(null));
            NewExpression emptyListExpression = 
                Expression.New(constructor, Expression.New(typeof(List<object>)));

            Expression conditionalExpression = Expression.Condition(isNullExpression, emptyListExpression, memberInitExpression);

            return conditionalExpression;
        }
    }
}
