/*
 * Tests whether a PropertyChanged notification names the property picked out by an expression,
 * using an ordinal string comparison.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Telerik.BlackDragon.Client
{
    public static class PropertyChangeExtensions 
    {
        public static bool IsPropertyChanged<T>(this PropertyChangedEventArgs eventArgs, Expression<Func<T>> propertyExpression)
        {
            return eventArgs.PropertyName == PropertySupport.ExtractPropertyName(propertyExpression);
        }
    }
}
