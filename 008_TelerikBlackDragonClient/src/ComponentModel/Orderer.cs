/*
 * Non-generic entry point that lets callers infer T and then delegates to Orderer<T>.Order.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
	using System.Collections.Generic;
	using System.Linq;

	public static class Orderer
	{
		public static IEnumerable<T> Order<T>(IEnumerable<T> itemsToOrder) where T : IOrderable
		{
			return Orderer<T>.Order(itemsToOrder);
		}
	}
}
