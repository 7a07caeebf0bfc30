/*
 * Chooses a DataTemplate for the property grid's item layout. A bool picks between the group and
 * flat templates. Otherwise the value is read as a PropertyGridLayoutStates and mapped to one of
 * four assignable templates.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class ItemTemplateConverter : IValueConverter
    {
        #region Public properties

        /// <summary>
        /// Each template is null until assigned, and an unassigned one is returned as null.
        /// </summary>
        public DataTemplate FlatTemplate { get; set; }

        public DataTemplate GroupTemplate { get; set; }

        public DataTemplate VirtualizedFlatTemplate { get; set; }

        public DataTemplate FlatRenderingTemplate { get; set; }

        #endregion

        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // true selects GroupTemplate and false selects FlatTemplate, so a bool never reaches
            // the virtualized or rendering templates.
            if (value is bool)
            {
                bool isGrouping = (bool)value;
                if (isGrouping)
                {
                    return this.GroupTemplate;
                }
                else
                {
                    return this.FlatTemplate;
                }
            }
            else
            {
                // This unboxing cast throws if the value is null or is not a
                // PropertyGridLayoutStates.
                PropertyGridLayoutStates state = (PropertyGridLayoutStates)value;

                switch (state)
                {
                    case PropertyGridLayoutStates.Flat:
                        return this.FlatTemplate;
                    case PropertyGridLayoutStates.FlatVirtualized:
                        return this.VirtualizedFlatTemplate;
                    case PropertyGridLayoutStates.Grouped:
                        return this.GroupTemplate;
                    case PropertyGridLayoutStates.FlatRendering:
                        return this.FlatRenderingTemplate;
                }
            }

            // Reached only for an enum value not matched by the switch.
            return null;
        } 

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
