/*
 * Wraps a Comparison delegate as a Comparer, so a lambda can go wherever a Comparer<T> is
 * required.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Collections
{
	public static class ComparerHelper<T>
	{
		public static Comparer<T> Create(Comparison<T> comparison)
		{
			Argument.MustNotBeNull(comparison, "comparison");

			return new ComparisonComparer<T>(comparison);
		}

		private class ComparisonComparer<T1> : Comparer<T1>
		{
			private readonly Comparison<T1> comparison;

			public ComparisonComparer(Comparison<T1> comparison)
			{
				this.comparison = comparison;
			}

			/// <summary>
			/// Passes through the delegate's result unchanged.
			/// </summary>
			public override int Compare(T1 x, T1 y)
			{
				return comparison(x, y);
			}
		}
	}
}
