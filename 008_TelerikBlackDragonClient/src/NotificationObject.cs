/*
 * Base class that raises INotifyPropertyChanged notifications, naming the changed property by
 * caller name, by explicit strings or by a property expression. Every overload funnels into the
 * single-name virtual method, so a derived class can override that one method to see all
 * notifications.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// An abstract class that implements the <see cref="INotifyPropertyChanged"/> interface.
    /// Notifies the user for property changes.
    /// </summary>
    [Serializable]
    public abstract class NotificationObject
        : INotifyPropertyChanged
    {
        /// <summary>
        /// The backing field is excluded from serialization, so subscribers are not serialized
        /// along with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            foreach (string name in propertyNames)
            {
                // A single string binds to the virtual single-name overload instead of recursing
                // here, so each name, a null one included, raises its own event in array order.
                RaisePropertyChanged(name);
            }
        }

        protected void RaisePropertyChanged<T>([SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This is intended")] Expression<Func<T>> propertyExpression)
        {
            string propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
            RaisePropertyChanged(propertyName);
        }
    }
}
