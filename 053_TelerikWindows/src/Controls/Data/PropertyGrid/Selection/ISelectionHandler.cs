/*
 * Contract for choosing a property definition from the focused field and the selected definitions,
 * and for reacting to a change of selected definition.
 */
using System.Collections.ObjectModel;
namespace Telerik.Windows.Controls.Data.PropertyGrid.Selection
{
	internal interface ISelectionHandler
	{
		PropertyDefinition Select(PropertyGridField focusedField, ObservableCollection<PropertyDefinition> selectedPropertyDefinitions);
		void HandleSelectedPropertyDefinitionChange(PropertyDefinition oldPropertyDefinition, PropertyDefinition newPropertyDefinition);
	}
}
