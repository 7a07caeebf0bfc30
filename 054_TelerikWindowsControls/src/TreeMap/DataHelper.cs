/*
 * Turns a member path on a given item type into a delegate that takes the item as object and
 * returns that member's value as object, built from a member-access lambda expression.
 */
using System;
using Telerik.Windows.Data;
using Telerik.Windows.Data.Expressions;

namespace Telerik.Windows.Controls.TreeMap
{
    internal static class DataHelper
    {
        /// <summary>
        /// Builds a new getter on every call and uses it once; TreeMapData instead caches the
        /// delegates from CreateExpressionGetter.
        /// </summary>
        internal static object GetValue(object item, Type itemType, string valuePath)
        {
            var accessFunc = CreateExpressionGetter(itemType, valuePath);
            return accessFunc(item);
        }

        internal static Func<object, object> CreateExpressionGetter(Type itemType, string propertyName)
        {
            var memberAccessInfo = ExpressionBuilderFactory.MemberAccess(itemType, typeof(object), propertyName);
            var expression = memberAccessInfo.CreateLambdaExpression();
            var accessFunc = BindingToExpressionHelper.CreateUntypedMemberAccessFunc(expression);
            return accessFunc;
        }
    }
}
