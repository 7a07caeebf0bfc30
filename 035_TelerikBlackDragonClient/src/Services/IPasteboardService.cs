/*
 * Declares a clipboard for project items that can copy or cut items, paste them into a container,
 * list its items, report whether it is empty and clear itself.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IPasteboardService
	{
		void Copy(IEnumerable<IProjectItem> items);

		void Cut(IEnumerable<IProjectItem> items);

		void Paste(IProjectItemContainer target);

		IEnumerable<IProjectItem> GetItems();

		bool IsEmpty();

		void Clear();
	}
}
