/*
 * Top node of the filter view-model tree, built on the control's composite descriptor collection
 * and always reporting itself as composite. Removing the root empties its child filters instead of
 * detaching it, converting it to composite throws, and Prepare always takes the composite path for
 * any descriptor.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// Represents the root filter's view model.
    /// </summary>
    public class RootFilterViewModel : FilterViewModel
    {
        public override bool IsComposite
        {
            get
            {
                return true;
            }
        }

        internal RootFilterViewModel(ICompositeFilterDescriptor compositeFilterDescriptor, IEnumerable<ItemPropertyDefinition> itemPropertyDefinitions, bool canUserCreateCompositeFilters, Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback)
            : base(compositeFilterDescriptor, itemPropertyDefinitions, canUserCreateCompositeFilters, filterOperatorsLoadingCallback)
        {
        }

        internal override void OnRemoveCommand()
        {
            // The root has no parent to be removed from, so "remove" empties its filter list and
            // keeps the root itself in place.
            this.CompositeFilter.Filters.Clear();
        }

        internal override void OnToCompositeCommand()
        {
            throw new InvalidOperationException("The RootFilterViewModel is always composite.");
        }

        internal override void Prepare(IFilterDescriptor filterDescriptor)
        {
            this.PrepareCompositeFilter(filterDescriptor);
        }
    }
}
