// Stand-in for the data core's collections (Telerik.Windows.Data): observable collections with bulk changes,
// suspended notifications and item-change events, weak events, and small collection helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Telerik.Windows.Data
{
    /// <summary>An object whose change notifications can be held back and sent once.</summary>
    public interface ISuspendNotifications
    {
        bool NotificationsSuspended { get; }

        void SuspendNotifications();

        void ResumeNotifications();
    }

    /// <summary>A listener of a weak event with typed arguments.</summary>
    public interface IWeakEventListener<in TArgs>
    {
        void ReceiveWeakEvent(object sender, TArgs args);
    }

    /// <summary>An item of a collection changed one of its properties.</summary>
    public class ItemChangedEventArgs : EventArgs
    {
        public ItemChangedEventArgs(object item, string propertyName)
        {
            this.Item = item;
            this.PropertyName = propertyName;
        }

        public object Item { get; private set; }

        public string PropertyName { get; private set; }
    }

    /// <summary>An item of a collection changed one of its properties.</summary>
    public class ItemChangedEventArgs<T> : ItemChangedEventArgs
    {
        public ItemChangedEventArgs(T item, string propertyName) : base(item, propertyName)
        {
        }

        public new T Item
        {
            get { return (T)base.Item; }
        }
    }

    /// <summary>An observable collection with bulk add/remove and suspended notifications.</summary>
    public class RadObservableCollection<T> : ObservableCollection<T>, ISuspendNotifications
    {
        private int suspendCount;
        private bool changedWhileSuspended;

        public RadObservableCollection()
        {
        }

        public RadObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public event EventHandler<CollectionChangingEventArgs> CollectionChanging;

        public bool NotificationsSuspended
        {
            get { return this.suspendCount > 0; }
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            this.SuspendNotifications();
            try
            {
                foreach (var item in items.ToList())
                {
                    this.Add(item);
                }
            }
            finally
            {
                this.ResumeNotifications();
            }
        }

        public virtual void RemoveItems(IEnumerable<T> items)
        {
            this.SuspendNotifications();
            try
            {
                foreach (var item in items.ToList())
                {
                    this.Remove(item);
                }
            }
            finally
            {
                this.ResumeNotifications();
            }
        }

        public void SuspendNotifications()
        {
            this.suspendCount++;
        }

        public void ResumeNotifications()
        {
            if (this.suspendCount > 0 && --this.suspendCount == 0 && this.changedWhileSuspended)
            {
                this.changedWhileSuspended = false;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>Tells the listeners of the coming change; returns false when one of them cancelled it.</summary>
        protected virtual bool OnCollectionChanging(CollectionChangingEventArgs e)
        {
            var handler = this.CollectionChanging;
            if (handler != null)
            {
                handler(this, e);
            }

            return !e.Cancel;
        }

        protected override void InsertItem(int index, T item)
        {
            if (this.OnCollectionChanging(new CollectionChangingEventArgs(CollectionChangeAction.Add, item, index)))
            {
                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            if (this.OnCollectionChanging(new CollectionChangingEventArgs(CollectionChangeAction.Remove, this[index], index)))
            {
                base.RemoveItem(index);
            }
        }

        protected override void ClearItems()
        {
            if (this.OnCollectionChanging(new CollectionChangingEventArgs(CollectionChangeAction.Refresh, null, -1)))
            {
                base.ClearItems();
            }
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this.NotificationsSuspended)
            {
                this.changedWhileSuspended = true;
                return;
            }

            base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!this.NotificationsSuspended)
            {
                base.OnPropertyChanged(e);
            }
        }
    }

    /// <summary>An observable collection that also reports property changes of its items.</summary>
    public class ObservableItemCollection<T> : RadObservableCollection<T>
    {
        public ObservableItemCollection()
        {
        }

        public ObservableItemCollection(IEnumerable<T> items) : base(items)
        {
            foreach (var item in this)
            {
                this.Hook(item);
            }
        }

        public event EventHandler<ItemChangedEventArgs<T>> ItemChanged;

        protected virtual void OnItemChanged(ItemChangedEventArgs<T> e)
        {
            var handler = this.ItemChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            this.Hook(item);
        }

        protected override void RemoveItem(int index)
        {
            this.Unhook(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            this.Unhook(this[index]);
            base.SetItem(index, item);
            this.Hook(item);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                this.Unhook(item);
            }

            base.ClearItems();
        }

        private void Hook(T item)
        {
            var inpc = item as INotifyPropertyChanged;
            if (inpc != null)
            {
                inpc.PropertyChanged += this.OnItemPropertyChanged;
            }
        }

        private void Unhook(T item)
        {
            var inpc = item as INotifyPropertyChanged;
            if (inpc != null)
            {
                inpc.PropertyChanged -= this.OnItemPropertyChanged;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnItemChanged(new ItemChangedEventArgs<T>((T)sender, e.PropertyName));
        }
    }

    /// <summary>A collection of dependency objects that is itself a dependency object (so bindings reach its items).</summary>
    public class DependencyObjectCollection<T> : ObservableCollection<T> where T : DependencyObject
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                this.Add(item);
            }
        }
    }

    /// <summary>A read-only view of a list that still allows removing.</summary>
    public class RemoveOnlyCollection<T> : ReadOnlyCollection<T>
    {
        public RemoveOnlyCollection(IList<T> list) : base(list)
        {
        }

        public bool Remove(T item)
        {
            return this.Items.Remove(item);
        }
    }

    /// <summary>A pair of values.</summary>
    public class Pair<TFirst, TSecond>
    {
        public Pair()
        {
        }

        public Pair(TFirst first, TSecond second)
        {
            this.First = first;
            this.Second = second;
        }

        public TFirst First { get; set; }

        public TSecond Second { get; set; }
    }

    /// <summary>Compares by reference.</summary>
    public class IdentityEqualityComparer<T> : IEqualityComparer<T> where T : class
    {
        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }

    /// <summary>Bulk changes of collections.</summary>
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            var observable = collection as RadObservableCollection<T>;
            if (observable != null)
            {
                observable.AddRange(items);
                return;
            }

            foreach (var item in items.ToList())
            {
                collection.Add(item);
            }
        }

        public static void RemoveItems<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Remove(item);
            }
        }
    }

    /// <summary>Keys of keyed collections.</summary>
    public static class KeyedCollection
    {
        /// <summary>The key that stands for a null value (a dictionary key can't be null).</summary>
        public static readonly object NullValue = new object();
    }

    /// <summary>Read-only copies and sort descriptions.</summary>
    public static class CollectionConversions
    {
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> source)
        {
            return new ReadOnlyCollection<T>(source.ToList());
        }

        /// <summary>The sort descriptor of a sort description.</summary>
        public static SortDescriptor AsSortDescriptor(this SortDescription description)
        {
            return new SortDescriptor { Member = description.PropertyName, SortDirection = description.Direction };
        }

        /// <summary>The member access of the binding's path, compiled to take and give objects.</summary>
        public static Func<object, object> CreateMemberAccessFunc(this System.Windows.Data.Binding binding, Type itemType, Type memberType)
        {
            return BindingToExpressionHelper.CreateUntypedMemberAccessFunc(BindingToExpressionHelper.CreateDynamicMemberAccessLambdaExpression(binding, itemType, memberType));
        }
    }

    /// <summary>Comparisons of sequences.</summary>
    public static class CollectionHelper
    {
        /// <summary>True when both hold the same items, in any order.</summary>
        public static bool AreEquivalent(IEnumerable first, IEnumerable second)
        {
            var a = (first ?? new object[0]).Cast<object>().ToList();
            var b = (second ?? new object[0]).Cast<object>().ToList();
            if (a.Count != b.Count)
            {
                return false;
            }

            foreach (var item in a)
            {
                if (!b.Remove(item))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>True when both hold the same items (by the comparison), in any order.</summary>
        public static bool AreEquivalent<T>(IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> areEqual)
        {
            var a = (first ?? Enumerable.Empty<T>()).ToList();
            var b = (second ?? Enumerable.Empty<T>()).ToList();
            if (a.Count != b.Count)
            {
                return false;
            }

            foreach (var item in a)
            {
                int index = b.FindIndex(other => areEqual(item, other));
                if (index < 0)
                {
                    return false;
                }

                b.RemoveAt(index);
            }

            return true;
        }

        /// <summary>Changes the target list so that it holds exactly the source's items, in order.</summary>
        public static void Equalize(IList target, IEnumerable source)
        {
            var items = source.Cast<object>().ToList();
            for (int i = target.Count - 1; i >= 0; i--)
            {
                if (!items.Contains(target[i]))
                {
                    target.RemoveAt(i);
                }
            }

            foreach (var item in items)
            {
                if (!target.Contains(item))
                {
                    target.Add(item);
                }
            }
        }
    }

    /// <summary>Subscriptions to events that do not keep the listener alive.</summary>
    public static class WeakEvent
    {
        /// <summary>Subscribes the listener to the named event of the source; the token unsubscribes.</summary>
        public static WeakEventToken<TArgs> Subscribe<TSource, TArgs>(string eventName, TSource source, IWeakEventListener<TArgs> listener)
        {
            var token = new WeakEventToken<TArgs>(source, eventName, listener);
            token.Attach();
            return token;
        }

        /// <summary>A weak subscription; Unsubscribe detaches it.</summary>
        public class WeakEventToken<TArgs>
        {
            private readonly object source;
            private readonly EventInfo eventInfo;
            private readonly WeakReference listener;
            private Delegate handler;

            internal WeakEventToken(object source, string eventName, IWeakEventListener<TArgs> listener)
            {
                this.source = source;
                this.listener = new WeakReference(listener);
                this.eventInfo = FindEvent(source.GetType(), eventName);
            }

            internal void Attach()
            {
                if (this.eventInfo == null)
                {
                    return;
                }

                var invoke = this.eventInfo.EventHandlerType.GetMethod("Invoke");
                var parameters = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                var call = System.Linq.Expressions.Expression.Call(
                    System.Linq.Expressions.Expression.Constant(this),
                    typeof(WeakEventToken<TArgs>).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance),
                    System.Linq.Expressions.Expression.Convert(parameters[0], typeof(object)),
                    System.Linq.Expressions.Expression.Convert(parameters[1], typeof(object)));
                this.handler = System.Linq.Expressions.Expression.Lambda(this.eventInfo.EventHandlerType, call, parameters).Compile();
                this.eventInfo.AddEventHandler(this.source, this.handler);
            }

            public void Unsubscribe()
            {
                if (this.handler != null)
                {
                    this.eventInfo.RemoveEventHandler(this.source, this.handler);
                    this.handler = null;
                }
            }

            private void OnEvent(object sender, object args)
            {
                var target = this.listener.Target as IWeakEventListener<TArgs>;
                if (target == null)
                {
                    this.Unsubscribe();
                    return;
                }

                target.ReceiveWeakEvent(sender, (TArgs)args);
            }

            private static EventInfo FindEvent(Type type, string name)
            {
                var info = type.GetEvent(name);
                if (info != null)
                {
                    return info;
                }

                return type.GetInterfaces().Select(i => i.GetEvent(name)).FirstOrDefault(e => e != null);
            }
        }
    }

    /// <summary>Weak subscriptions to the value changes of a property descriptor.</summary>
    public static class PropertyDescriptorValueChangedWeakEvent
    {
        public static IDisposable Subscribe(PropertyDescriptor descriptor, object component, Action<PropertyDescriptor, object> callback)
        {
            var weak = new WeakReference(callback.Target);
            var method = callback.Method;
            EventHandler handler = null;
            handler = (s, e) =>
            {
                var target = weak.Target;
                if (target == null && !method.IsStatic)
                {
                    descriptor.RemoveValueChanged(component, handler);
                    return;
                }

                method.Invoke(target, new object[] { descriptor, s });
            };
            descriptor.AddValueChanged(component, handler);
            return new Subscription(() => descriptor.RemoveValueChanged(component, handler));
        }

        private sealed class Subscription : IDisposable
        {
            private Action dispose;

            public Subscription(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                if (this.dispose != null)
                {
                    this.dispose();
                    this.dispose = null;
                }
            }
        }
    }

    /// <summary>Validation errors of the error interfaces.</summary>
    public static class DataErrorInfoExtensions
    {
        public static IEnumerable<string> GetErrorsForProperty(this INotifyDataErrorInfo source, string propertyName)
        {
            var errors = source.GetErrors(propertyName);
            return errors == null ? null : errors.Cast<object>().Where(e => e != null).Select(e => e.ToString()).ToList();
        }

        public static IEnumerable<string> GetErrorsForProperty(this IDataErrorInfo source, string propertyName)
        {
            var error = string.IsNullOrEmpty(propertyName) ? source.Error : source[propertyName];
            return string.IsNullOrEmpty(error) ? null : new[] { error };
        }
    }
}
