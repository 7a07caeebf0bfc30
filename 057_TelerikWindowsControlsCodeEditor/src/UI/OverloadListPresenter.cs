/*
 * Shows one overload at a time with an "n of m" counter, and cycles through the list on a mouse
 * click, the Up and Down template buttons or the public methods. The private selectedIndex field
 * drives everything; its setter derives SelectedItem and SelectedIndexText, whose setters are
 * private, so selection changes only through the index. Replacing the collection or any change
 * inside it resets the selection to the first overload, or to none when the list is empty.
 * CollapseIfSingleItemConverter maps an item count to a visibility that hides content unless there
 * are at least two items.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Overloading;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public class OverloadListPresenter : ControlBase
    {
        private static readonly string UpButtonName = "UpButton";
        private static readonly string DownButtonName = "DownButton";
        private static readonly string SelectedIndexTextFormat = "{0} of {1}";

        public static readonly DependencyProperty OverloadListItemsProperty = DependencyProperty.Register(
            "OverloadListItems", 
            typeof(OverloadInfoCollection), 
            typeof(OverloadListPresenter), 
            new PropertyMetadata(OnOverloadListItemsPropertyChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", 
            typeof(OverloadInfo), 
            typeof(OverloadListPresenter),
            new PropertyMetadata(OnSelectedItemPropertyChanged));

        /// <summary>
        /// Counter text, 1-based: index 0 of three overloads reads "1 of 3".
        /// </summary>
        public static readonly DependencyProperty SelectedIndexTextProperty = DependencyProperty.Register(
            "SelectedIndexText", 
            typeof(string), 
            typeof(OverloadListPresenter), 
            new PropertyMetadata(null));

        /// <summary>
        /// -1 stands for no selection; the reset and wrap-around logic keep any other value inside
        /// OverloadListItems.
        /// </summary>
        private int selectedIndex;
        
        internal int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            
            private set
            {
                // Equal values are ignored; ResetSelectedIndex clears the field first so that a
                // reset always refreshes SelectedItem and SelectedIndexText.
                if (this.selectedIndex != value)
                {
                    this.selectedIndex = value;
                    this.SelectedItem = this.selectedIndex != -1 ? this.OverloadListItems[this.selectedIndex] : null;
                    // With no selection the counter still formats, giving "0 of 0" for an empty
                    // list.
                    this.SelectedIndexText = string.Format(OverloadListPresenter.SelectedIndexTextFormat, this.selectedIndex + 1, this.OverloadListItems.Count);
                }
            }
        }

        public OverloadInfoCollection OverloadListItems
        {
            get
            {
                return (OverloadInfoCollection)this.GetValue(OverloadListPresenter.OverloadListItemsProperty);
            }
            
            set
            {
                this.SetValue(OverloadListPresenter.OverloadListItemsProperty, value);
            }
        }

        public OverloadInfo SelectedItem
        {
            get
            {
                return (OverloadInfo)this.GetValue(OverloadListPresenter.SelectedItemProperty);
            }
            
            private set
            {
                this.SetValue(OverloadListPresenter.SelectedItemProperty, value);
            }
        }

        public string SelectedIndexText
        {
            get
            {
                return (string)this.GetValue(OverloadListPresenter.SelectedIndexTextProperty);
            }
            
            private set
            {
                this.SetValue(SelectedIndexTextProperty, value);
            }
        }

        static OverloadListPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OverloadListPresenter), new FrameworkPropertyMetadata(typeof(OverloadListPresenter)));
        }

        public OverloadListPresenter()
        {
            // Setting the collection runs its change callback, which subscribes to it and resets
            // the selection; with an empty list that gives index -1, a null SelectedItem and "0 of
            // 0".
            this.OverloadListItems = new OverloadInfoCollection();
            this.SelectedIndex = -1;
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            OverloadListPresenter presenter = (OverloadListPresenter)sender;
            presenter.OnSelectedItemPropertyChanged();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            
            // Clicks already handled by a child are left alone; any other left click moves to the
            // next overload, wrapping at the end.
            if (!e.Handled)
            {
                this.IncreaseSelectedIndex();
                e.Handled = true;
            }
        }

        public void IncreaseSelectedIndex()
        {
            this.UpdateSelectedIndexWithOffset(1);
        }

        public void DecreaseSelectedIndex()
        {
            this.UpdateSelectedIndexWithOffset(-1);
        }

        private static void OnOverloadListItemsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {           
            // The collection can be replaced but not set to null; a null new value throws before
            // any subscription changes.
            Guard.ThrowExceptionIfNull(args.NewValue, "NewValue");
            
            OverloadListPresenter presenter = (OverloadListPresenter)sender;
            // Unsubscribing the old list keeps its later changes from resetting this presenter;
            // OldValue is null on the first assignment.
            presenter.DetachFromOverloadListEvents((OverloadInfoCollection)args.OldValue);
            presenter.AttachToOverloadListEvents((OverloadInfoCollection)args.NewValue);
            presenter.ResetSelectedIndex();
        }

        private void AttachToOverloadListEvents(OverloadInfoCollection overloadList)
        {
            if (overloadList != null)
            {
                overloadList.CollectionChanged += this.OverloadList_CollectionChanged;
            }
        }

        private void DetachFromOverloadListEvents(OverloadInfoCollection overloadList)
        {
            if (overloadList != null)
            {
                overloadList.CollectionChanged -= this.OverloadList_CollectionChanged;
            }
        }

        private void OverloadList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the list sends the selection back to the first overload rather than
            // keeping the current one.
            this.ResetSelectedIndex();
        }

        internal void ResetSelectedIndex()
        {
            if (this.OverloadListItems.Count == 0)
            {
                this.SelectedIndex = -1;
                return;
            }

            // The overload at index 0 and the count can differ after a change even when the index
            // stays 0, so both derived values need refreshing.
            this.selectedIndex = -1;
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or
        /// internal processes call <see cref="M:System.Windows.FrameworkElement.ApplyTemplate"/>. In simplest terms, 
        /// this means the method is called just before a UI element displays in an application.
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // Up steps backward and Down forward; both buttons stay out of Tab navigation.
            Button upButton = this.GetRequiredTemplateChild<Button>(UpButtonName, true);
            upButton.IsTabStop = false;
            upButton.Click += UpButton_Click;
            
            Button downButton = this.GetRequiredTemplateChild<Button>(DownButtonName, true);
            downButton.Click += DownButton_Click;
            downButton.IsTabStop = false;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            this.IncreaseSelectedIndex();
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            this.DecreaseSelectedIndex();
        }
        
        private void UpdateSelectedIndexWithOffset(int offset)
        {
            // Skipped while nothing is selected, which after a reset means an empty list, so the
            // modulo never runs with a Count of zero.
            if (this.SelectedIndex != -1)
            {
                // Adding Count keeps the left side non-negative, since C# % keeps the dividend's
                // sign: with 3 items, index 0 and offset -1 give (0+3-1)%3 = 2, and index 2 with
                // offset 1 gives (2+3+1)%3 = 0.
                this.SelectedIndex = (this.SelectedIndex + this.OverloadListItems.Count + offset) % this.OverloadListItems.Count;
            }
        }

        public event EventHandler SelectedItemPropertyChanged;

        /// <summary>
        /// Derived presenters can override this to react to a new SelectedItem; an override that
        /// skips the base call stops the event.
        /// </summary>
        protected virtual void OnSelectedItemPropertyChanged()
        {
            EventHandler handler = this.SelectedItemPropertyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class CollapseIfSingleItemConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes directly, so the bound value must be an int; any other type throws.
            int itemsCount = (int)value;
            // 0 or 1 items give Collapsed, 2 or more give Visible.
            return itemsCount > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new System.NotSupportedException();
        }
    }
}
