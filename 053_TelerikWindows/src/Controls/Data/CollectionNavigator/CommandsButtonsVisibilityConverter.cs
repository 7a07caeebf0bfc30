/*
 * Maps a CommandButtonsVisibility flags value to a Visibility for one button, named by the
 * converter parameter. The first, previous, next and last buttons are shown when either every bit
 * of the Navigation flag or the button's own flag is set. The delete, add and edit buttons depend
 * only on their own flag. Names not listed give Visible, and converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.Data.CollectionNavigator
{
    /// <summary>
    /// Provides conversion from the RadCollectionNavigator.CommandButtonsVisibilit enum to Visibility.
    /// </summary>
    public class CommandsButtonsVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified CommandButtonsVisibility to Visibility.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the bound value is null or is not a CommandButtonsVisibility.
            CommandButtonsVisibility currentButtonVisibility = (CommandButtonsVisibility)value;
            // The parameter is matched case-sensitively, so "First" does not match "first" and
            // falls through to Visible. A null parameter throws here.
            switch (parameter.ToString())
            {
                case "first":
                    {
                        // The test (value & Navigation) == Navigation requires every bit of
                        // Navigation to be set; a value carrying only some of those bits falls
                        // through to the single-flag test below.
                        if ((currentButtonVisibility & CommandButtonsVisibility.Navigation) == CommandButtonsVisibility.Navigation)
                        {
                            return Visibility.Visible;
                        }
                        if ((currentButtonVisibility & CommandButtonsVisibility.First) == CommandButtonsVisibility.First)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }

                case "previous":
                    {
                        if ((currentButtonVisibility & CommandButtonsVisibility.Navigation) == CommandButtonsVisibility.Navigation)
                        {
                            return Visibility.Visible;
                        }
                        if ((currentButtonVisibility & CommandButtonsVisibility.Previous) == CommandButtonsVisibility.Previous)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }

                case "next":
                    {
                        if ((currentButtonVisibility & CommandButtonsVisibility.Navigation) == CommandButtonsVisibility.Navigation)
                        {
                            return Visibility.Visible;
                        }
                        if ((currentButtonVisibility & CommandButtonsVisibility.Next) == CommandButtonsVisibility.Next)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                case "last":
                    {
                        if ((currentButtonVisibility & CommandButtonsVisibility.Navigation) == CommandButtonsVisibility.Navigation)
                        {
                            return Visibility.Visible;
                        }
                        if ((currentButtonVisibility & CommandButtonsVisibility.Last) == CommandButtonsVisibility.Last)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                // Delete has no group flag, so only its own bit counts. For a value of Add | Edit,
                // this case returns Collapsed.
                case "delete":
                    {
                        if ((currentButtonVisibility & CommandButtonsVisibility.Delete) == CommandButtonsVisibility.Delete)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                // The add button is shown only when the Add bit is set; Navigation has no effect
                // on it.
                case "add":
                    {
                        if ((currentButtonVisibility & CommandButtonsVisibility.Add) == CommandButtonsVisibility.Add)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                // The edit button is shown only when the Edit bit is set.
                case "edit":
                    {
                        if ((currentButtonVisibility & CommandButtonsVisibility.Edit) == CommandButtonsVisibility.Edit)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
            }
            // Any parameter not listed above shows the button rather than hiding it.
            return Visibility.Visible;
        }

        /// <summary>
        /// Converts the CommandButtonsVisibility parameter to Visibility. This method is not supported and will throw an exception.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings that use this converter must be one-way, because converting back always
            // throws.
            throw new NotSupportedException();
        }
    }
}
