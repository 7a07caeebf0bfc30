/*
 * Declares the project navigator's view state: the selected items with a change event, per-item
 * selection and expansion queries with matching toggles, starting a rename, and requesting focus.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IProjectNavigatorService
	{
		IEnumerable<IDocumentItem> SelectedItems { get; }

		event EventHandler SelectedItemsChanged;

		event EventHandler FocusProjectNavigatorRequested;

		bool IsSelected(IDocumentItem item);

		void ToggleSelectionState(IDocumentItem item);

		bool IsExpanded(IDocumentItem item);

		void ToggleExpansionState(IDocumentItem item);

		void BeginRename(IDocumentItem item);

		void FocusProjectNavigator();
	}
}
