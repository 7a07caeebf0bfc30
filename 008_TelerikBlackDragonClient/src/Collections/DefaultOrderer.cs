using System.Collections.Generic;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Collections
{
	/// <summary>
	/// The default orderer for ordering <see cref="IOrderable"/> as topological sort.
	/// </summary>
	/// <typeparam name="TOrderable">The type of the orderable.</typeparam>
	public class DefaultOrderer<TOrderable> : IOrderer<TOrderable>
		where TOrderable : IOrderable
	{
		/// <summary>
		/// This wraps the static Orderer so topological ordering can be passed wherever an IOrderer
		/// instance is expected.
		/// </summary>
		public IEnumerable<TOrderable> Order(IEnumerable<TOrderable> items)
		{
			return Orderer.Order(items);
		}
	}
}
