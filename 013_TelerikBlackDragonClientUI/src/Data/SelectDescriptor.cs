/*
 * Describes one projection of TItem for a select, built from a lambda. Project checks the lambda
 * and stores it. The projected type is the lambda's return type. A name is taken automatically
 * only when the body is a single property access; otherwise it stays null until Named sets one.
 * CreateSelectExpression applies the stored lambda to a given instance expression.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.BlackDragon.Common;
using Telerik.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.Data
{
    public class SelectDescriptor<TItem> : DescriptorBase, ISelectDescriptor, INotifyPropertyChanged
    {
        private readonly LambdaExpression selector;
        private string projectedMemberName;

        Type ISelectDescriptor.ProjectedMemberType
        {
            get { return this.selector.ReturnType; }
        }

        string ISelectDescriptor.ProjectedMemberName
        {
            get { return this.projectedMemberName; }
        }

        /// <summary>
        /// Example: x =&gt; x.Title yields the name "Title", while x =&gt; x.A + x.B leaves the
        /// name null.
        /// </summary>
        internal SelectDescriptor(LambdaExpression selector)
        {
            this.selector = selector;

            // we shouldn't continue to set auto generated names in case the projection isn't a single Property
            if (selector.Body as MemberExpression is var ex && ex != null && ex.Member is PropertyInfo)
            {
                this.projectedMemberName = ex.Member.Name;
            }
        }

        Expression ISelectDescriptor.CreateSelectExpression(Expression instance)
        {
            return Expression.Invoke(this.selector, instance);
        }

        public static SelectDescriptor<TItem> Project<TProjection>(Expression<Func<TItem, TProjection>> selector)
        {
            Argument.MustNotBeNull(selector, "selector");

            return new SelectDescriptor<TItem>(selector);
        }

        /// <summary>
        /// Changes this instance and returns it, so it chains after Project.
        /// </summary>
        public SelectDescriptor<TItem> Named(string projectedMemberName)
        {
            Argument.MustNotBeNullOrEmpty(projectedMemberName, "projectedMemberName");

            this.projectedMemberName = projectedMemberName;

            return this;
        }
    }
}
