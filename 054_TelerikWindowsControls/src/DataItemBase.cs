using System;

using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using Telerik.Windows.Data.Expressions;
using System.Linq.Expressions;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a base class for all data items in the DataPresentation.
    /// </summary>
    public abstract class DataItemBase : IDataItemContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every instance and every item type, keyed by runtime type and path. It is a
        /// plain Dictionary with no locking, so concurrent GetValue calls from several threads can
        /// conflict.
        /// </summary>
        private static Dictionary<TypePathTuple, Func<object, object>> memberAccessExpressionsCache = new Dictionary<TypePathTuple, Func<object, object>>();

        private object dataItem;
        /// <summary>
        /// Maps each source property path to the target property names to raise when that path
        /// changes. A target can appear more than once if registered twice.
        /// </summary>
        private Dictionary<string, List<string>> propertyPathToPropertyNameMappings = new Dictionary<string, List<string>>();

        /// <summary>
        /// Occurs when a property of a model is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public object DataItem
        {
            get { return this.dataItem; }
            // Moves the change subscription from the old item to the new one, so a replaced item
            // stops raising notifications through this wrapper.
            set
            {
                INotifyPropertyChanged oldObservableItem = this.dataItem as INotifyPropertyChanged;
                if (oldObservableItem != null)
                {
                    oldObservableItem.PropertyChanged -= this.ObservableItemPropertyChanged;
                }

                this.dataItem = value;

                INotifyPropertyChanged newObservableItem = value as INotifyPropertyChanged;
                if (newObservableItem != null)
                {
                    newObservableItem.PropertyChanged += this.ObservableItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Registers a property for observing in order to raise an event for observation about a change in the property.
        /// </summary>
        /// <param name="sourceItemPropertyPath">The name of the source property.</param>
        /// <param name="targetPropertyName">The name of the target property on which to raise an event in case the source property is changed.</param>
        protected void RegisterObservableProperty(string sourceItemPropertyPath, string targetPropertyName)
        {
            // Registering the same pair twice adds a duplicate entry, so that target is raised
            // twice per change.
            if (!this.propertyPathToPropertyNameMappings.ContainsKey(sourceItemPropertyPath))
            {
                this.propertyPathToPropertyNameMappings.Add(sourceItemPropertyPath, new List<string> { targetPropertyName });
            }
            else
            {
                this.propertyPathToPropertyNameMappings[sourceItemPropertyPath].Add(targetPropertyName);
            }
        }

        /// <summary>
        /// Unregisters a property from observing.
        /// </summary>
        /// <param name="sourceItemPropertyPath">The path of the source property.</param>
        /// <param name="targetPropertyName">The name of the target property on which to raise an event in case the source path&amp;property combination is changed.</param>
        protected void UnregisterObservableProperty(string sourceItemPropertyPath, string targetPropertyName)
        {
            if (this.propertyPathToPropertyNameMappings.ContainsKey(sourceItemPropertyPath))
            {
                // Removes one occurrence of the target. The path key is dropped once it has no
                // targets left.
                this.propertyPathToPropertyNameMappings[sourceItemPropertyPath].Remove(targetPropertyName);
                if (this.propertyPathToPropertyNameMappings[sourceItemPropertyPath].Count == 0)
                {
                    this.propertyPathToPropertyNameMappings.Remove(sourceItemPropertyPath);
                }
            }
        }

        /// <summary>
        /// Updates a property registration by unregistering a property and registering a new one in place.
        /// </summary>
        /// <param name="oldSourceItemPropertyPath">The path of the source property that will be unregistered for observation.</param>
        /// <param name="newSourceItemPropertyPath">The path of the source property that will be registered for observation.</param>
        /// <param name="targetPropertyName">The name of the target property on which to raise an event in case the source path&amp;property combination is changed.</param>
        protected void UpdatePropertyRegistration(string oldSourceItemPropertyPath, string newSourceItemPropertyPath, string targetPropertyName)
        {
            if (!string.IsNullOrEmpty(oldSourceItemPropertyPath))
            {
                this.UnregisterObservableProperty(oldSourceItemPropertyPath, targetPropertyName);
            }

            if (!string.IsNullOrEmpty(newSourceItemPropertyPath))
            {
                this.RegisterObservableProperty(newSourceItemPropertyPath, targetPropertyName);
            }
        }

        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <param name="valuePath">The path of the property.</param>
        /// <returns>The value of the specified property.</returns>
        protected object GetValue(string valuePath)
        {
            // An empty path, or no item, returns the item itself rather than a member of it.
            if (string.IsNullOrEmpty(valuePath) || this.DataItem == null)
            {
                return this.DataItem;
            }

            TypePathTuple typeMemberTuple = new TypePathTuple(this.DataItem.GetType(), valuePath);
            Func<object, object> expression;
            // The getter is built once per runtime type and path, then reused from the static
            // cache.
            if (!memberAccessExpressionsCache.ContainsKey(typeMemberTuple))
            {
                expression = CreateExpressionGetter(this.DataItem.GetType(), valuePath);
                memberAccessExpressionsCache.Add(typeMemberTuple, expression);
            }
            else
            {
                expression = memberAccessExpressionsCache[typeMemberTuple];
            }

            return expression.Invoke(this.DataItem);
        }

        /// <summary>
        /// Raises an event of changed property.
        /// </summary>
        /// <param name="propertyName">The name of the property that was changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            // The virtual hook runs before subscribers are notified.
            this.OnPropertyChanged(this, e);

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Raises an event of a changed property.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="args">The event args.</param>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
        }

        private static Func<object, object> CreateExpressionGetter(Type itemType, string propertyName)
        {
            MemberAccessExpressionBuilderBase expressionBuilder = ExpressionBuilderFactory.MemberAccess(itemType, typeof(object), propertyName);
            LambdaExpression lambdaExpression = expressionBuilder.CreateLambdaExpression();

            Func<object, object> expression = BindingToExpressionHelper.CreateUntypedMemberAccessFunc(lambdaExpression);

            return expression;
        }

        /// <summary>
        /// Property names on the item are matched against registered paths by prefix. A change to
        /// "A" triggers paths like "A.B", but it also matches any path that merely starts with
        /// those characters, such as "AB". A null or empty name, which signals that all properties
        /// changed, triggers every registered path.
        /// </summary>
        private void ObservableItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var path in this.propertyPathToPropertyNameMappings.Keys)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || path.StartsWith(e.PropertyName))
                {
                    foreach (var targetPropertyName in this.propertyPathToPropertyNameMappings[path])
                    {
                        this.OnPropertyChanged(targetPropertyName);
                    }
                }
            }
        }

        /// <summary>
        /// Cache key for member getters. Equality compares Type by reference and Path by string
        /// value. The hash combines both, and a null part contributes 0.
        /// </summary>
        private struct TypePathTuple
        {
            private Type type;
            private string path;

            public TypePathTuple(Type type, string path)
            {
                this.type = type;
                this.path = path;
            }

            public Type Type
            {
                get
                {
                    return this.type;
                }
            }

            public string Path
            {
                get
                {
                    return this.path;
                }
            }

            public static bool operator ==(TypePathTuple tuple1, TypePathTuple tuple2)
            {
                return tuple1.Type == tuple2.Type && tuple1.Path == tuple2.Path;
            }

            public static bool operator !=(TypePathTuple tuple1, TypePathTuple tuple2)
            {
                return !(tuple1 == tuple2);
            }

            public override bool Equals(object obj)
            {
                return obj is TypePathTuple && this == (TypePathTuple)obj;
            }

            public override int GetHashCode()
            {
                int typeHash = this.Type != null ? this.Type.GetHashCode() : 0;
                int pathHash = this.Path != null ? this.Path.GetHashCode() : 0;
                return typeHash ^ pathHash;
            }
        }
    }
}
