using System;
using System.Linq;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Collections
{
	/// <summary>
	/// An orderer, which uses an adaptor in order to adapt the items to <see cref="IOrderable"/>s.
	/// </summary>
	/// <typeparam name="TItem">The type of the items.</typeparam>
	/// <typeparam name="TOrderable">The orderable type to use for sorting.</typeparam>
	public class AdaptingOrderer<TItem, TOrderable> : IOrderer<TItem> 
		where TOrderable : IOrderable
	{
		private readonly Func<TItem, TOrderable> adaptor;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdaptingOrderer{TItem, TOrderable}"/> class.
		/// </summary>
		/// <param name="adaptor">The adaptor which will be used for converting to orderables.</param>
		public AdaptingOrderer(Func<TItem, TOrderable> adaptor)
		{
			this.adaptor = adaptor;
		}

		/// <summary>
		/// Orders the specified item collection.
		/// </summary>
		/// <param name="items">The item collection.</param>
		/// <returns>The ordered item collection.</returns>
		public IEnumerable<TItem> Order(IEnumerable<TItem> items)
		{
			// Select is deferred, so the adaptor runs only while the orderer enumerates the
			// proxies. Each further enumeration runs it again and builds new proxies.
			var proxies = items.Select(this.CreateProxy);

			// Ordering works on proxies and maps back to the original items, so TItem itself never
			// has to implement IOrderable.
			var result = Orderer<OrderableProxy>.Order(proxies).Select(proxy => proxy.Item);

			return result;
		}

		private OrderableProxy CreateProxy(TItem item)
		{
			return new OrderableProxy(this.adaptor(item), item);
		}

		/// <summary>
		/// This forwards identity and the before/after lists to the adapted orderable while
		/// carrying the original item through the sort.
		/// </summary>
		private class OrderableProxy : IOrderable
		{
			private readonly IOrderable orderable;

			internal TItem Item { get; private set; }

			/// <summary>
			/// Gets the identifier.
			/// </summary>
			/// <value>The identifier.</value>
			string IIdentifiable.Identifier
			{
				get { return this.orderable.Identifier; }
			}

			/// <summary>
			/// Gets the items after.
			/// </summary>
			/// <value>The items after.</value>
			IEnumerable<string> IOrderable.ItemsAfter
			{
				get { return this.orderable.ItemsAfter; }
			}

			/// <summary>
			/// Gets the items before.
			/// </summary>
			/// <value>The items before.</value>
			IEnumerable<string> IOrderable.ItemsBefore
			{
				get { return this.orderable.ItemsBefore; }
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="OrderableProxy"/> class.
			/// </summary>
			/// <param name="orderable">The orderable.</param>
			/// <param name="item">The item.</param>
			public OrderableProxy(IOrderable orderable, TItem item)
			{
				this.orderable = orderable;
				this.Item = item;
			}
		}
	}
}
