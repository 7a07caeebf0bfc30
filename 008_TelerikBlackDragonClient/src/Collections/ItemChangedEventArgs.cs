using System;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Collections
{
	/// <summary>
	/// Event arguments of a collection item change event.
	/// </summary>
	public class ItemChangedEventArgs : EventArgs
	{
		private readonly object item;
		private readonly string propertyName;

		/// <summary>
		/// Gets the item.
		/// </summary>
		public object Item
		{
			get { return item; }
		}

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		public string PropertyName
		{
			get { return propertyName; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemChangedEventArgs"/> class.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="propertyName">The property name.</param>
		/// <exception cref="ArgumentException">Thrown when the specified <paramref name="item"/> is not an instance of <see cref="INotifyPropertyChanged"/>.</exception>
		public ItemChangedEventArgs(object item, string propertyName)
		{
			// A null item also fails this check and throws ArgumentException. propertyName is not
			// checked and may be null.
			if (item is INotifyPropertyChanged)
			{
				this.item = item;
				this.propertyName = propertyName;
			}
			else
			{
				throw new ArgumentException("Argument must be INotifyPropertyChanged", "item");
			}
		}
	}

	/// <summary>
	/// Event arguments of a collection item change event.
	/// </summary>
	/// <typeparam name="T">The type of the item.</typeparam>
	public class ItemChangedEventArgs<T> : ItemChangedEventArgs 
		where T : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the item.
		/// </summary>
		public new T Item
		{
			// This cast cannot fail, because the only constructor of this type stores a T.
			get { return (T)base.Item; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemChangedEventArgs{T}"/> class.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="propertyName">The property name.</param>
		public ItemChangedEventArgs(T item, string propertyName)
			: base(item, propertyName)
		{
		}
	}
}
