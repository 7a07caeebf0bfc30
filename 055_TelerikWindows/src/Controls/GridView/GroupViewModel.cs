/*
 * Exposes one data group to the grid's group header by combining the group, its group descriptor
 * and its column into a header object. The header is built lazily on first read. With no column it
 * is the group key; otherwise it is the column's group header content, which is returned unchanged
 * if it is a FrameworkElement and formatted if not. Formatting uses a cached function built from a
 * bound column's display binding and the column's effective group header format string. That
 * function depends on both the column and the descriptor type, so setting either one rebuilds or
 * clears it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Defines a view model for the GridView grouping
    /// </summary>
    public class GroupViewModel : ViewModelBase
    {
        private IGroup group;

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>The group.</value>
        public IGroup Group
        {
            get
            {
                return this.group;
            }
            set
            {
                if (this.group != value)
                {
                    this.group = value;
                    this.OnPropertyChanged("Group");
                }
            }
        }

        private IGroupDescriptor groupDescriptor;

        /// <summary>
        /// Gets or sets the group descriptor.
        /// </summary>
        /// <value>The group descriptor.</value>
        public IGroupDescriptor GroupDescriptor
        {
            get
            {
                return this.groupDescriptor;
            }
            set
            {
                if (this.groupDescriptor != value)
                {
                    this.groupDescriptor = value;
                    // Cleared because CreateFunc copies the display binding differently when the
                    // descriptor is a ColumnGroupDescriptor. The ConvertedAndFormattedValueFunc
                    // getter rebuilds it on next use.
                    this.convertedAndFormattedValueFunc = null;
                    this.OnPropertyChanged("GroupDescriptor");
                }
            }
        }

        private GridViewColumn column;
        
        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>The column.</value>
        public GridViewColumn Column
        {
            get
            {
                return this.column;
            }
            set
            {
                if (this.column != value)
                {
                    this.column = value;
                    this.OnPropertyChanged("Column");

					// Only bound columns carry a DisplayBinding, so the formatting function is
					// rebuilt here just for them.
					GridViewBoundColumnBase boundColumn = this.Column as GridViewBoundColumnBase;

					if (boundColumn != null)
					{
						this.convertedAndFormattedValueFunc = this.CreateFunc(boundColumn.DisplayBinding, this.GetEffectiveHeaderFormatString());
					}             
                }
            }
        }

        /// <summary>
        /// Gets the aggregate results.
        /// </summary>        
        public AggregateResultCollection AggregateResults
        {
            get
            {
                // Only a QueryableCollectionViewGroup carries aggregates. For any other group, or
                // a null one, a new empty collection is returned on each read and is not kept.
                QueryableCollectionViewGroup queryableGroup = this.Group as QueryableCollectionViewGroup;
                if (queryableGroup != null)
                {
                    return queryableGroup.AggregateResults;
                }
                else
                {
                    return new AggregateResultCollection();
                }
            }
        }

        private object header;

        public object Header
        {
            get
            {
                // The header is computed once and cached. Later changes to Column or Group do not
                // refresh it, but assigning null makes the next read build it again.
                if (this.header == null)
                {
                    this.header = this.GetHeaderFromColumn();
                }

                return this.header;
            }
            set
            {
                if (this.header != value)
                {
                    this.header = value;
                    this.OnPropertyChanged("Header");
                }
            }
        }
        
		private Func<object, object> convertedAndFormattedValueFunc;
        private Func<object, object> ConvertedAndFormattedValueFunc
        {
            get
            {
				GridViewBoundColumnBase boundColumn = this.Column as GridViewBoundColumnBase;

                if (this.convertedAndFormattedValueFunc == null && boundColumn != null)
                {
					this.convertedAndFormattedValueFunc = this.CreateFunc(boundColumn.DisplayBinding, this.GetEffectiveHeaderFormatString());
                }

                return this.convertedAndFormattedValueFunc;
            }
        }

		private Func<object, object> CreateFunc(Binding binding, string stringFormat)
		{
			Func<object, object> func = o => o;

			// For a ColumnGroupDescriptor, a copy holding only Path, StringFormat and
			// ConverterCulture is used. A Converter set on the display binding is therefore not
			// carried into the function.
			if (this.GroupDescriptor is ColumnGroupDescriptor && binding != null)
			{
				Binding bindingClone = new Binding
				{
					Path = binding.Path,
					StringFormat = binding.StringFormat,
					ConverterCulture = binding.ConverterCulture
				};

				binding = bindingClone;
			}

			func = BindingToExpressionHelper.ApplyBindingConverterAndStringFormat(
				binding,
				stringFormat,
				func);

			return func;
		}
        
        private object GetHeaderFromColumn()
        {
            if (this.Column == null)
            {
                if (this.group == null)
                {
                    return null;
                }
                return this.group.Key;
            }

            // Example: a column that is not bound and whose GetGroupHeader returns 5, with a
            // prepared format string of "Count: {0}", yields "Count: 5" through string.Format.
            object headerContent = this.column.GetGroupHeader(this.group);
            // Element content is returned as is, so no formatting is applied to it.
            if (headerContent is FrameworkElement)
            {
                return headerContent;
            }
            
            if (this.ConvertedAndFormattedValueFunc != null)
            {
                headerContent = this.ConvertedAndFormattedValueFunc(headerContent);
            }
            else
            {                
                headerContent = string.Format(this.GetEffectiveHeaderFormatString(), headerContent);
            }

            return headerContent;
        }

        /// <summary>
        /// Needs a non-null Column. The column's effective group header format string is passed
        /// through PrepareStringFormat before use.
        /// </summary>
        private string GetEffectiveHeaderFormatString()
        {
            string stringFormat = this.Column.EffectiveGroupHeaderFormatString;
            return BindingToExpressionHelper.PrepareStringFormat(stringFormat);
        }
    }
}
