/*
 * An observable collection that keeps its items distinct: adds skip items already present, and
 * range removes skip items that are absent. The range and replace helpers return only the items
 * that actually entered or left the collection. Writing through the indexer goes to the SetItem
 * override, which drops any older copy of the incoming item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Timeline
{
	internal class TimelineSelectionChanger<T> : RadObservableCollection<T>
	{
		public void AddDistinct(T item)
		{
			if (item == null || base.Contains(item))
			{
				return;
			}
			base.Add(item);
		}

		public IList<object> ReplaceDistinct(T newItem, T oldItem, int index)
		{
			IList<object> list = new List<object>();
			// When either item is null or the two are equal, nothing changes and the returned list
			// is empty.
			if (newItem != null && oldItem != null && !newItem.Equals(oldItem))
			{
				bool wasAlreadyPresent = base.Contains(newItem);
				base[index] = newItem;
				if (!wasAlreadyPresent)
				{
					list.Add(newItem);
				}
			}
			return list;
		}

		public IList<object> AddRangeDistinct(IEnumerable<T> items)
		{
			IList<object> list = new List<object>();
			foreach (T current in items)
			{
				if (!base.Contains(current))
				{
					list.Add(current);
					base.Add(current);
				}
			}
			return list;
		}

		public IList<object> RemoveRangeDistinct(IEnumerable<T> items)
		{
			IList<object> list = new List<object>();
			foreach (T current in items)
			{
				if (base.Contains(current))
				{
					list.Add(current);
					base.Remove(current);
				}
			}
			return list;
		}

		protected override void SetItem(int index, T item)
		{
			T t = base[index];
			int duplicateIndex = -1;
			// Example: setting C at index 0 of [A, B, C] first gives [C, B, C], then removes the
			// copy at 2, leaving [C, B]. A null or equal value leaves the slot untouched.
			if (item != null && t != null && !item.Equals(t))
			{
				duplicateIndex = base.IndexOf(item);
				base.SuspendNotifications();
				base.SetItem(index, item);
				if (duplicateIndex > -1)
				{
					base.RemoveAt(duplicateIndex);
				}
				base.ResumeNotifications();
			}
		}
	}
}
