/*
 * Shows completion entries in a templated ListBox and keeps one entry either selected or marked as
 * the closest match while the user types. It also shows the selected entry's description in a
 * tooltip to the right. Filter asks the item collection for an exact or closest match. An exact
 * match becomes the ListBox selection, while a closest match only gets its IsClosestMatch flag and
 * the "PartialSelection" visual state. The closestMatch field remembers that marked entry so it
 * can be cleared when a selection appears, when the filter runs again, or when arrow navigation
 * starts. OnApplyTemplate must run before Filter or navigation, because the ListBox is only looked
 * up there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Completion;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Provides the user interface for the completion list of the <see cref="RadCodeEditor"/> control and displays the appropriate tooltip for the currently selected completion.
    /// </summary>
    /// <seealso cref="Telerik.Windows.Controls.CodeEditor.UI.ControlBase" />
    public class CompletionListPresenter : ControlBase
    {
        private static readonly string CompletionListBoxName = "CompletionListBox";

        /// <summary>
        /// Registered without a default value; the constructor gives each presenter its own empty
        /// CompletionInfoCollection.
        /// </summary>
        public static readonly DependencyProperty CompletionListItemsProperty = DependencyProperty.Register(
            "CompletionListItems", 
            typeof(ICompletionInfoCollection), 
            typeof(CompletionListPresenter), 
            new PropertyMetadata());

        /// <summary>
        /// The change callback raises SelectedItemPropertyChanged and then clears any closest-match
        /// marking.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", 
            typeof(CompletionInfo), 
            typeof(CompletionListPresenter),
            new PropertyMetadata(OnSelectedItemPropertyChanged));

        private ListBox completionListBox;
        /// <summary>
        /// Entry currently flagged with IsClosestMatch and shown in the "PartialSelection" state,
        /// or null when no entry is marked.
        /// </summary>
        private CompletionInfo closestMatch;

        /// <summary>
        /// Occurs when the <see cref="SelectedItem"/> property is changed.
        /// </summary>
        public event EventHandler SelectedItemPropertyChanged;

        public ICompletionInfoCollection CompletionListItems
        {
            get
            {
                return (ICompletionInfoCollection)this.GetValue(CompletionListPresenter.CompletionListItemsProperty);
            }

            set
            {
                this.SetValue(CompletionListPresenter.CompletionListItemsProperty, value);
            }
        }

        public CompletionInfo SelectedItem
        {
            get
            {
                return (CompletionInfo)this.GetValue(CompletionListPresenter.SelectedItemProperty);
            }

            set
            {
                this.SetValue(CompletionListPresenter.SelectedItemProperty, value);
            }
        }

        public ToolTip ToolTip
        {
            get
            {
                return (ToolTip)ToolTipService.GetToolTip(this);
            }
        }

        /// <summary>
        /// ActualWidth stays 0 until a layout pass has sized the control, so this is false before
        /// the first measure and while the control takes no space.
        /// </summary>
        public bool IsMeasured
        {
            get
            {
                return this.ActualWidth != 0.0;
            }
        }

        static CompletionListPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CompletionListPresenter), new FrameworkPropertyMetadata(typeof(CompletionListPresenter)));
        }

        public CompletionListPresenter()
        {
            this.CompletionListItems = new CompletionInfoCollection();
            // The tooltip is attached once here and reused; UpdateToolTip only opens and closes
            // it.
            ToolTipService.SetToolTip(this, new ToolTip() { Placement = PlacementMode.Right });
            // Binding the tooltip's Opacity to the presenter's makes it fade together with the
            // list.
            this.ToolTip.SetBinding(OpacityProperty, new Binding() { Source = this, Path = new PropertyPath("Opacity") });
            // The content follows SelectedItem.Description, which refreshes when a CompletionInfo
            // raises PropertyChanged for Description.
            this.ToolTip.SetBinding(ContentControl.ContentProperty, new Binding() { Source = this, Path = new PropertyPath("SelectedItem.Description") });
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            CompletionListPresenter presenter = (CompletionListPresenter)sender;
            presenter.OnSelectedItemPropertyChanged();
            // Once a selection exists, any partial highlight left by Filter is removed so only one
            // entry looks chosen.
            presenter.ResetClosestMatch();
        }

        public void IncreaseSelectedIndex()
        {
            this.UpdateSelectedIndexWithOffset(1);
        }

        public void DecreaseSelectedIndex()
        {
            this.UpdateSelectedIndexWithOffset(-1);
        }

        public void Filter(string filter)
        {
            this.ResetClosestMatch();

            // With an empty filter the collection reports only a closest match (its first item),
            // so nothing is selected and the first entry is marked instead.
            CompletionFilterResult filterResult = this.CompletionListItems.Filter(filter);
            // A null ExactMatch clears the ListBox selection, which leads into the closest-match
            // branch below.
            this.completionListBox.SelectedItem = filterResult.ExactMatch;
            if (this.completionListBox.SelectedItem == null)
            {
                if (filterResult.ClosestMatch != null)
                {
                    filterResult.ClosestMatch.IsClosestMatch = true;
                    this.closestMatch = filterResult.ClosestMatch;
                    // Scrolling first gives the entry a chance to get a generated container, which
                    // GoToSelectionState needs; without one it changes nothing.
                    this.completionListBox.ScrollIntoView(this.closestMatch);
                    this.GoToSelectionState();
                }
            }
            else
            {
                this.completionListBox.ScrollIntoView(this.completionListBox.SelectedItem);
            }
        }

        public void UpdateToolTip(bool tryOpenToolTip)
        {
            // Closed first so the tooltip for a previous selection disappears even when no new one
            // opens.
            this.ToolTip.IsOpen = false;
            if (tryOpenToolTip && this.IsMeasured && this.SelectedItem != null && !string.IsNullOrEmpty(this.SelectedItem.Description))
            {
                // Placement was set to Right in the constructor, so the tooltip appears beside
                // this presenter.
                this.ToolTip.PlacementTarget = this;
                this.ToolTip.IsOpen = true;
            }
        }

        private void ResetClosestMatch()
        {
            if (this.closestMatch != null)
            {
                this.closestMatch.IsClosestMatch = false;
                this.GoToSelectionState();
                this.closestMatch = null;
            }
        }

        private void GoToSelectionState()
        {
            // ContainerFromItem returns null for entries with no generated container, such as ones
            // scrolled out of view in a virtualized list; no state is changed then.
            Control listItem = (Control)this.completionListBox.ItemContainerGenerator.ContainerFromItem(this.closestMatch);
            if (listItem == null)
            {
                return;
            }

            // Layout is updated so the container's template is in place before its visual states
            // are requested.
            listItem.UpdateLayout();
            // IsClosestMatch raises no change notification, so its look is applied here directly:
            // "PartialSelection" while the flag is set, "NoSelection" once ResetClosestMatch or
            // navigation clears it.
            if (this.closestMatch.IsClosestMatch)
            {
                VisualStateManager.GoToState(listItem, "PartialSelection", false);
            }
            else
            {
                VisualStateManager.GoToState(listItem, "NoSelection", false);
            }
        }

        private void SelectItem(int newIndex)
        {
            if (this.CompletionListItems.Count > 0)
            {
                // Clamps rather than wraps: with 5 items an index of -1 becomes 0 and 5 becomes 4,
                // so the selection stops at either end.
                newIndex = Math.Max(0, newIndex);
                newIndex = Math.Min((this.CompletionListItems.Count - 1), newIndex);
                this.completionListBox.SelectedIndex = newIndex;
                this.completionListBox.ScrollIntoView(this.completionListBox.SelectedItem);
            }
        }

        private void UpdateSelectedIndexWithOffset(int offset)
        {
            int newIndex;
            // With no selection, the first arrow key selects the marked closest match itself and
            // ignores the offset: if it sits at index 3, Down and Up both select index 3. With
            // neither a selection nor a marked entry the keys do nothing.
            if (this.completionListBox.SelectedItem == null)
            {
                if (this.closestMatch == null)
                {
                    return;
                }

                // The flag is cleared before GoToSelectionState so that the entry switches back to
                // "NoSelection".
                this.closestMatch.IsClosestMatch = false;
                newIndex = this.completionListBox.Items.IndexOf(this.closestMatch);
                this.GoToSelectionState();
            }
            else
            {
                newIndex = this.completionListBox.SelectedIndex + offset;
            }

            this.SelectItem(newIndex);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or
        /// internal processes call <see cref="M:System.Windows.FrameworkElement.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application.
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            this.completionListBox = this.GetRequiredTemplateChild<ListBox>(CompletionListBoxName, true);
            // Keeps the list out of Tab navigation; selection moves through IncreaseSelectedIndex
            // and DecreaseSelectedIndex instead.
            this.completionListBox.IsTabStop = false;
        }

        private void OnSelectedItemPropertyChanged()
        {
            RaiseSelectedItemPropertyChanged();
        }

        /// <summary>
        /// Raises the <see cref="SelectedItemPropertyChanged"/> event.
        /// </summary>
        private void RaiseSelectedItemPropertyChanged()
        {
            // Copying the delegate first means a handler removed right after the null check cannot
            // cause a null reference.
            EventHandler handler = this.SelectedItemPropertyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
