/*
 * Implements single, multiple and extended (keyboard-modifier) selection for property grid fields
 * by setting IsSelected on PropertyDefinition objects. Each ISelectionHandler gets the focused
 * field and the currently selected collection and reads the definition from the field's
 * DataContext. It then changes selection flags and returns that definition, or null when there is
 * no field or no definition. The handlers never add to or remove from the selected collection
 * themselves; they only flip IsSelected. The extended handler keeps an anchor between calls so
 * Shift-clicks select a contiguous range in display order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections;

namespace Telerik.Windows.Controls.Data.PropertyGrid.Selection
{
    internal class BasicSelectionHandler
    {
        protected static void ChangePropertyDefinitionSelectedState(PropertyDefinition propertyDefinition)
        {
            propertyDefinition.IsSelected = !propertyDefinition.IsSelected;
        }

        protected static void SelectSingle(PropertyDefinition propertyDefinition)
        {
            if (propertyDefinition != null)
            {
                propertyDefinition.IsSelected = true;
            }
        }

        internal static void ClearAll(ObservableCollection<PropertyDefinition> currentSelectedPropertyDefinitions)
        {
            // The loop runs over a copy, so any change that deselection makes to the passed
            // collection cannot disturb the enumeration.
            var definitionsToProcess = new List<PropertyDefinition>(currentSelectedPropertyDefinitions);

            foreach (var item in definitionsToProcess)
            {
                item.IsSelected = false;
            }
        }
    }

    internal class BasicMultipleSelectionHandler : BasicSelectionHandler
    {
        /// <summary>
        /// Recurses through NestedProperties, so definitions at every depth are selected.
        /// </summary>
        internal void SelectAll(ObservableCollection<PropertyDefinition> propertyDefinitionsCollection)
        {
            foreach (var propertyDefinition in propertyDefinitionsCollection)
            {
                propertyDefinition.IsSelected = true;
                SelectAll(propertyDefinition.NestedProperties);
            }
        }
    }

    internal class ExtendedSelectionHandler : BasicMultipleSelectionHandler, ISelectionHandler
    {
        /// <summary>
        /// Where a Shift-click range starts. Ctrl-clicks and plain clicks set it; Shift-clicks
        /// leave it alone, so repeated Shift-clicks extend from the same point.
        /// </summary>
        private PropertyDefinition anchor;
        public PropertyDefinition Anchor
        {
            get
            {
                return this.anchor;
            }
            set
            {
                if (anchor != value)
                {
                    this.anchor = value;
                }
            }
        }

        /// <summary>
        /// Ctrl toggles the clicked definition and moves the anchor to it. Shift replaces the
        /// selection with the range from the anchor to it. A plain click makes it the only selected
        /// definition and the new anchor. Ctrl wins when both modifiers are down.
        /// </summary>
        public PropertyDefinition Select(PropertyGridField focusedField, ObservableCollection<PropertyDefinition> currentSelectedPropertyDefinitions)
        {
            if (focusedField != null)
            {
                PropertyDefinition propertyDefinition = focusedField.DataContext as PropertyDefinition;
                if (propertyDefinition != null)
                {
                    if (KeyboardModifiers.IsControlDown)
                    {
                        ChangePropertyDefinitionSelectedState(propertyDefinition);
                        this.Anchor = propertyDefinition;
                    }
                    else if (KeyboardModifiers.IsShiftDown)
                    {
                        this.SelectedRange(focusedField, propertyDefinition, currentSelectedPropertyDefinitions);
                    }
                    else
                    {
                        BasicSelectionHandler.ClearAll(currentSelectedPropertyDefinitions);
                        SelectSingle(propertyDefinition);
                         
                        this.Anchor = propertyDefinition;
                    }

                    return propertyDefinition;
                }
            }

            return null;
        }

        public void HandleSelectedPropertyDefinitionChange(PropertyDefinition oldPropertyDefinition, PropertyDefinition newPropertyDefinition)
        {
            // We only select the newPropertyDefinition becasue SelectedPropertyDefinitions will have in it the old and
            // that will be reset through the whole set method.
            if (newPropertyDefinition != null && !newPropertyDefinition.IsSelected)
            {
                newPropertyDefinition.IsSelected = true;
            }
        }

        /// <summary>
        /// Rebuilds the definitions in display order, then selects the inclusive span between the
        /// anchor and the focused definition. With an Item set on the grid, the list comes from the
        /// items presenter's content, which may hold groups and nested definitions. Without one, it
        /// comes from the field elements under the grid. A missing presenter or content leaves the
        /// selection unchanged.
        /// </summary>
        private void SelectedRange(PropertyGridField focusedField, PropertyDefinition propertyDefinition, ObservableCollection<PropertyDefinition> currentSelectedPropertyDefinitions)
        {
            RadPropertyGrid propertyGrid = focusedField.ParentPropertyGrid;

            var itemsPresenter = propertyGrid.ItemsPresenter;
            if (itemsPresenter != null)
            {
                var source = itemsPresenter.Content as IEnumerable;
                if (source != null)
                {
                    var availablePropertyDefinitions = new List<PropertyDefinition>();

                    if (propertyGrid.GetValue(RadPropertyGrid.ItemProperty) != null)
                    {
                        GetAvailablePropertyDefinitions(source, availablePropertyDefinitions, propertyGrid);
                    }
                    else
                    {
                        GetUnboundAvailablePropertyDefinitions(availablePropertyDefinitions, propertyGrid);
                    }

                    // A focused definition missing from the list falls back to index 0. A missing
                    // or null anchor falls back to the focused index, giving a range of just that
                    // one definition.
                    int currentPropertyDefinitionIndex = availablePropertyDefinitions.Contains(propertyDefinition) ? availablePropertyDefinitions.IndexOf(propertyDefinition) : 0;
                    int anchorIndex = availablePropertyDefinitions.Contains(this.Anchor) ? availablePropertyDefinitions.IndexOf(this.Anchor) : currentPropertyDefinitionIndex;

                    // Clearing first makes the range replace the previous selection instead of
                    // adding to it.
                    ClearAll(currentSelectedPropertyDefinitions);
                    SelectPropertyDefinitions(anchorIndex, currentPropertyDefinitionIndex, availablePropertyDefinitions);
                }
            }
        }

        /// <summary>
        /// Reads each field's DataContext in the order ChildrenOfType returns the fields. A field
        /// whose DataContext is not a PropertyDefinition adds a null entry.
        /// </summary>
        private static void GetUnboundAvailablePropertyDefinitions(List<PropertyDefinition> availablePropertyDefinitions, RadPropertyGrid propertyGrid)
        {
            if (propertyGrid != null)
            {
                var propertyGridFields = propertyGrid.ChildrenOfType<PropertyGridField>();

                foreach (var visual in propertyGridFields)
                {
                    availablePropertyDefinitions.Add(visual.DataContext as PropertyDefinition);
                }
            }
        }

        /// <summary>
        /// Marks every index between the two positions, inclusive, walking up or down as needed.
        /// Anchor 2 and focus 5 select 2, 3, 4, 5; anchor 5 and focus 2 select 5, 4, 3, 2; equal
        /// indices select one.
        /// </summary>
        private static void SelectPropertyDefinitions(int anchorIndex, int currentPropertyDefinitionIndex, List<PropertyDefinition> availablePropertyDefinitions)
        {
            if (anchorIndex < currentPropertyDefinitionIndex)
            {
                for (int i = anchorIndex; i <= currentPropertyDefinitionIndex; i++)
                {
                    availablePropertyDefinitions[i].IsSelected = true;
                }
            }
            else
            {
                for (int i = anchorIndex; i >= currentPropertyDefinitionIndex; i--)
                {
                    availablePropertyDefinitions[i].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// A top-level definition adds itself, plus its nested definitions only in Hierarchical
        /// render mode. A group adds each element followed by that element's nested definitions,
        /// whatever the render mode. Items of any other type are skipped.
        /// </summary>
        private static void GetAvailablePropertyDefinitions(IEnumerable source, List<PropertyDefinition> availablePropertyDefinitins, RadPropertyGrid propertyGrid)
        {
            foreach (var item in source)
            {
                var itemAsPropertyDefinition = item as PropertyDefinition;
                if (itemAsPropertyDefinition != null)
                {
                    availablePropertyDefinitins.Add(itemAsPropertyDefinition);
                    if (propertyGrid.RenderMode == RenderMode.Hierarchical)
                    {
                        AddAvailableNestedPropertyDefinitions(availablePropertyDefinitins, itemAsPropertyDefinition);
                    }
                }
                else
                {
                    var itemAsGroupDefinition = item as GroupDefinition;
                    if (itemAsGroupDefinition != null)
                    {
                        foreach (var pDefinition in itemAsGroupDefinition.Elements)
                        {
                            availablePropertyDefinitins.Add(pDefinition);
                            AddAvailableNestedPropertyDefinitions(availablePropertyDefinitins, pDefinition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks depth-first, each parent before its children, with siblings sorted by OrderIndex
        /// then DisplayName. For a parent with children B (order 1) and C (order 0), this adds C,
        /// C's descendants, then B.
        /// </summary>
        private static void AddAvailableNestedPropertyDefinitions(List<PropertyDefinition> availablePropertyDefinitions, PropertyDefinition currentPropertyDefinition)
        {
            if (currentPropertyDefinition.HasNestedProperties)
            {
                foreach (var propDef in currentPropertyDefinition.NestedProperties.OrderBy(p => p.OrderIndex).ThenBy(p => p.DisplayName))
                {
                    availablePropertyDefinitions.Add(propDef);
                    AddAvailableNestedPropertyDefinitions(availablePropertyDefinitions, propDef);
                }
            }
        }
    }

    /// <summary>
    /// Every click toggles the clicked definition regardless of modifier keys, so selections build
    /// up until toggled off; no anchor is kept.
    /// </summary>
    internal class MultipleSelectionHandler : BasicMultipleSelectionHandler, ISelectionHandler
    {
        public PropertyDefinition Select(PropertyGridField focusedField, ObservableCollection<PropertyDefinition> currentSelectedPropertyDefinitions)
        {
            if (focusedField != null)
            {
                PropertyDefinition propertyDefinition = focusedField.DataContext as PropertyDefinition;
                if (propertyDefinition != null)
                {
                    ChangePropertyDefinitionSelectedState(propertyDefinition);
                    return propertyDefinition;
                }
            }

            return null;
        }

        public void HandleSelectedPropertyDefinitionChange(PropertyDefinition oldPropertyDefinition, PropertyDefinition newPropertyDefinition)
        {
            // We only select the newPropertyDefinition becasue SelectedPropertyDefinitions will have in it the old and
            // that will be reset through the whole set method.
            if (newPropertyDefinition != null && !newPropertyDefinition.IsSelected)
            {
                newPropertyDefinition.IsSelected = true;
            }
        }
    }

    internal class SingleSelectionHandler : BasicSelectionHandler, ISelectionHandler
    {
        /// <summary>
        /// Implemented explicitly, so it is reachable only through ISelectionHandler. Clears
        /// everything before selecting the clicked definition, and returns null when the field's
        /// DataContext is not a PropertyDefinition.
        /// </summary>
        PropertyDefinition ISelectionHandler.Select(PropertyGridField focusedField, ObservableCollection<PropertyDefinition> currentSelectedPropertyDefinitions)
        {
            if (focusedField != null)
            {
                PropertyDefinition propertyDefinition = focusedField.DataContext as PropertyDefinition;
                if (propertyDefinition != null)
                {
                    ClearAll(currentSelectedPropertyDefinitions);
                    propertyDefinition.IsSelected = true;
                }

                return propertyDefinition;
            }

            return null;
        }

        public void HandleSelectedPropertyDefinitionChange(PropertyDefinition oldPropertyDefinition, PropertyDefinition newPropertyDefinition)
        {
            // We only select the newPropertyDefinition becasue SelectedPropertyDefinitions will have in it the old and
            // that will be reset through the whole set method.
            if (newPropertyDefinition != null && !newPropertyDefinition.IsSelected)
            {
                newPropertyDefinition.IsSelected = true;
            }

            // Unlike the other handlers, this one also deselects the previous definition, so it
            // does not stay selected alongside the new one.
            if (oldPropertyDefinition != null && oldPropertyDefinition.IsSelected)
            {
                oldPropertyDefinition.IsSelected = false;
            }
        }
    }
}
