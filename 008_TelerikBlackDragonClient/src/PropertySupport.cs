using System;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.BlackDragon.Client.Properties;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    ///     Provides support for extracting property information based on a property expression.
    /// </summary>
    public static class PropertySupport
    {
        /// <summary>
        ///     Extracts the name of the property from a property expression.
        /// </summary>
        /// <typeparam name="T">The object type containing the property specified in the expression.</typeparam>
        /// <param name="propertyExpression">The property expression (e.g. p => p.PropertyName)</param>
        /// <returns>The name of the property.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="propertyExpression" /> is null.</exception>
        /// <exception cref="ArgumentException">
        ///     Thrown when the expression is:<br />
        ///     Not a <see cref="MemberExpression" /><br />
        ///     The <see cref="MemberExpression" /> does not represent a property.<br />
        ///     Or, the property is static.
        /// </exception>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return ExtractPropertyNameCore(propertyExpression);
        }

        /// <summary>
        ///     Extracts the name of the property from a property expression.
        /// </summary>
        /// <typeparam name="T">The object type containing the property specified in the expression.</typeparam>
        /// <typeparam name="TResult">The type of the property.</typeparam>
        /// <param name="propertyExpression">The property expression (e.g. p => p.PropertyName)</param>
        /// <returns>The name of the property.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="propertyExpression" /> is null.</exception>
        /// <exception cref="ArgumentException">
        ///     Thrown when the expression is:<br />
        ///     Not a <see cref="MemberExpression" /><br />
        ///     The <see cref="MemberExpression" /> does not represent a property.<br />
        ///     Or, the property is static.
        /// </exception>
        public static string ExtractPropertyName<T, TResult>(Expression<Func<T, TResult>> propertyExpression)
        {
            return ExtractPropertyNameCore(propertyExpression);
        }

        /// <summary>
        /// Both public overloads funnel here, since the checks only need the lambda body and not
        /// its delegate type.
        /// </summary>
        private static string ExtractPropertyNameCore(LambdaExpression propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            // Only a direct member access passes; a body such as p => p.Name.Length still passes,
            // but yields the last member, here "Length".
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(Resources.PropertySupport_NotMemberAccessExpression_Exception,
                    "propertyExpression");
            }

            // Fields are also MemberExpressions, so this rejects p => p.someField.
            var property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException(Resources.PropertySupport_ExpressionNotProperty_Exception,
                    "propertyExpression");
            }

            // Non-public getters are included so private-getter properties can still be checked
            // for being static.
            MethodInfo getMethod = property.GetGetMethod(true);
            if (getMethod.IsStatic)
            {
                throw new ArgumentException(Resources.PropertySupport_StaticExpression_Exception, "propertyExpression");
            }

            // Only the member name is returned, never the declaring type, so two classes with the
            // same property name give the same result.
            return memberExpression.Member.Name;
        }
    }
}
