/*
 * Carries the items a collection held before a Reset, so handlers can release what they attached
 * to those items.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.HeatMap
{
	internal class ItemsResettingEventArgs<TItem> : EventArgs
	{
		internal ItemsResettingEventArgs(IEnumerable<TItem> oldMemberMappings)
		{
			this.OldMemberMappings = oldMemberMappings;
		}

		internal IEnumerable<TItem> OldMemberMappings { get; private set; }
	}
}
