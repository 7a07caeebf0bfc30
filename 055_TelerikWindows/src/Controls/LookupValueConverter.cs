/*
 * Translates between a combo box column's stored value and its display text by driving a single
 * hidden RadComboBox, which is created lazily and reused for every call. Each conversion first
 * prepares that combo box with the column's items and member paths, then sets one side (selected
 * value or text) and reads the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represent a <see cref="IValueConverter"/> that converts values in both directions from 
    /// <see cref="GridViewComboBoxColumn.SelectedValueMemberPath"/> to <see cref="GridViewComboBoxColumn.DisplayMemberPath"/> and vice versa
    /// </summary>
    public class LookupValueConverter : IValueConverter
    {
        private readonly GridViewComboBoxColumn comboBoxColumn;
        private RadComboBox selector;

        public LookupValueConverter(GridViewComboBoxColumn column)
        {
            this.comboBoxColumn = column;
        }

        internal RadComboBox Selector
        {
            get { return this.selector ?? (this.selector = new RadComboBox()); }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter parameter is passed on as the data context that the column's
            // ItemsSourceBinding is evaluated against.
            this.Prepare(parameter);

            this.Selector.SelectedValue = value;
            return this.Selector.Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            this.Prepare(parameter);

            this.Selector.Text = value.ToString();
            return this.Selector.SelectedValue;
        }

        /// <summary>
        /// Runs before every lookup because the shared combo box may still carry settings from an
        /// earlier call. A plain ItemsSource is copied over; otherwise the column's binding is
        /// applied against dataContext, and the member paths are refreshed in both cases.
        /// </summary>
        internal void Prepare(object dataContext)
        {
            // set the data context, in case we have binding to the ItemsSource
            if (this.comboBoxColumn.ItemsSourceBinding == null)
            {
                this.Selector.ItemsSource = this.comboBoxColumn.ItemsSource;
            }
            else
            {
                this.Selector.DataContext = dataContext;
                this.Selector.SetBinding(RadComboBox.ItemsSourceProperty, this.comboBoxColumn.ItemsSourceBinding);
            }

            this.Selector.DisplayMemberPath = this.comboBoxColumn.DisplayMemberPath;
            this.Selector.SelectedValuePath = this.comboBoxColumn.SelectedValueMemberPath;
        }
    }
}
