/*
 * Shows a filter-row editor for one grid column alongside a drop-down button from the control
 * template. Setting Column or applying the template calls RefreshContent, which disposes a
 * disposable DataContext and then, only when the template is applied, the column has a data
 * control in FilterRow mode and the column can filter, builds a FieldFilterControlViewModel from
 * the column's distinct values, shows both template parts and creates the editor; otherwise it
 * clears the DataContext and collapses the parts. Each new editor takes its theme from this
 * control and is passed to the data control's OnFieldFilterEditorCreated. Key presses flag the
 * data control to skip its key-down handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents FieldFilter control, that provides specific UI for filtering a column.
    /// </summary>
    public sealed class FieldFilterControl : Control
    {
        /// <summary>
        /// Backing field; assign through Column so that a change triggers a refresh.
        /// </summary>
        private GridViewColumn column;
        private ContentControl filterEditorContentControl;
        private RadDropDownButton dropDownButton;
        /// <summary>
        /// False until OnApplyTemplate; until then ShouldShowContent is false, so a Column set
        /// earlier shows nothing until the template arrives.
        /// </summary>
        private bool templateApplied;

        /// <summary>
        /// Gets or sets the column, that will show the editor.
        /// </summary>
        public GridViewColumn Column
        {
            get
            {
                return this.column;
            }
            set
            {
                // Only a different column refreshes; assigning the same column again does nothing.
                if (this.Column != value)
                {
                    this.column = value;
                    this.RefreshContent();
                }
            }
        }

        /// <summary>
        /// Checks run in order (template, column, data control, filtering mode, CanFilter) so each
        /// null test guards the member access after it; any failing check hides the content.
        /// </summary>
        private bool ShouldShowContent
        {
            get
            {
                if (!this.templateApplied)
                {
                    return false;
                }

                if (this.Column == null)
                {
                    return false;
                }

                if (this.Column.DataControl == null)
                {
                    return false;
                }

                if (this.Column.DataControl.FilteringMode != FilteringMode.FilterRow)
                {
                    return false;
                }

                return this.Column.CanFilter();
            }
        }

        internal void DisposeViewModel()
        {
            // Only a disposable DataContext is disposed and cleared here; another kind stays until
            // RefreshContent replaces or nulls it.
            IDisposable disposable = this.DataContext as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
                this.DataContext = null;
            }
        }

        internal void RefreshContent()
        {
            this.DisposeViewModel();

            if (this.ShouldShowContent)
            {
                // Distinct values are taken from the data control on every refresh, so the new
                // view model reflects the data at that moment.
                IEnumerable<object> distinctValues = this.Column.DataControl.GetDistinctValues(this.Column, true).Cast<object>();
                this.DataContext = new FieldFilterControlViewModel(this.Column, distinctValues);

                // Parts are made visible before the editor is built into the content control.
                this.ToggleContentVisibility(Visibility.Visible);
                RefreshEditor();
            }
            else
            {
                this.DataContext = null;
                this.ToggleContentVisibility(Visibility.Collapsed);
            }
        }

        private void ToggleContentVisibility(Visibility newVisibility)
        {
            // Either template part may be absent; a missing one is skipped.
            if (this.filterEditorContentControl != null)
            {
                this.filterEditorContentControl.Visibility = newVisibility;
            }

            if (this.dropDownButton != null)
            {
                this.dropDownButton.Visibility = newVisibility;
            }
        }

        private void RefreshEditor()
        {
            if (this.Column != null && this.Column.CanFilter() && this.filterEditorContentControl != null)
            {
                // Both bool and nullable bool columns get no editor: the content control is
                // emptied.
                if (this.Column.EffectiveFilteringType == typeof(bool) || this.Column.EffectiveFilteringType == typeof(bool?))
                {
                    this.filterEditorContentControl.Content = null;
                }
                else
                {
                    this.filterEditorContentControl.Content = this.CreateFieldFilterEditor(this.Column);
                }
            }
        }

        private FrameworkElement CreateFieldFilterEditor(GridViewColumn c)
        {
            FrameworkElement editor = c.CreateFieldFilterEditor();
            SetTheme(editor);

            EditorCreatedEventArgs args = new EditorCreatedEventArgs(c, editor);
            // The editor is handed to the data control after theming, so handlers receive the
            // themed element.
            c.DataControl.OnFieldFilterEditorCreated(args);

            return editor;
        }

        private void SetTheme(FrameworkElement editor)
        {
            StyleManager.SetThemeFromParent(editor, this);

            // Falls back to the application theme, or else the default standard theme, only when
            // inheriting left the editor without a theme and it is a core framework element.
            if (StyleManager.GetTheme(editor) == null && FilterEditorFactory.IsCoreFrameworkElement(editor))
            {
                Theme theme = StyleManager.ApplicationTheme ?? ThemeManager.StandardThemes[ThemeManager.DefaultThemeName];

                StyleManager.SetTheme(editor, theme);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (integration level, etc.) 
        /// call <see cref="M:System.Windows.FrameworkElement.ApplyTemplate()"/>. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.templateApplied = true;

            this.filterEditorContentControl = this.GetTemplateChild("PART_FilterEditorContentControl") as ContentControl;

            this.dropDownButton = this.GetTemplateChild("PART_DropDownButton") as RadDropDownButton;
            if (this.dropDownButton != null)
            {
                Selector selector = this.dropDownButton.DropDownContent as Selector;
                if (selector != null)
                {
                    // Captured flag: the first SelectionChanged after the template is applied is
                    // ignored, and every later one closes the drop-down.
                    bool firstTime = true;

                    selector.SelectionChanged += (s, e) =>
                    {
                        if (firstTime)
                        {
                            firstTime = false;
                            return;
                        }

                        this.dropDownButton.IsOpen = false;
                    };
                }
            }

            // Template parts now exist, so a Column set before the template can finally show its
            // content.
            this.RefreshContent();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Automation.Peers.FieldFilterControlAutomationPeer(this);
        }

        static FieldFilterControl()
        {
            // Makes the default style lookup use this type's key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldFilterControl), new FrameworkPropertyMetadata(typeof(FieldFilterControl)));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. 
        /// This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The arguments of the event.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(FieldFilterControl));
        }

        public FieldFilterControl()
            : base()
        {
            // The control itself is skipped in tab navigation.
            this.IsTabStop = false;

            Telerik.Windows.Input.Touch.TouchManager.SetIsTouchHitTestVisible(this, false);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (this.Column != null && this.Column.DataControl != null)
            {
                // Set before base handling, for every key press in this control, whenever the
                // column has a data control.
                this.Column.DataControl.ShouldSkipKeyDownEvent = true;
            }

            base.OnKeyDown(e);
        }
    }
}
