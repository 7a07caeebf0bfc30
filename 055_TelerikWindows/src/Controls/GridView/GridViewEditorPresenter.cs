/*
 * Hosts a cell editor and shows whether its content is valid. Both dependency properties share one
 * change callback, so setting either one reruns ChangeVisualState. That method picks the "Valid"
 * or "InvalidUnfocused" state and sets the tooltip. OnApplyTemplate runs it once more, after the
 * template exists.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Hosts the editor of a cell in edit mode and shows whether its content is valid, with the
    /// error message.
    /// </summary>
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
    public class GridViewEditorPresenter : ContentControl
    {
        /// <summary>
        /// Defaults to true, so a new presenter starts in the Valid state until something sets this
        /// to false.
        /// </summary>
        public static readonly DependencyProperty IsContentValidProperty = DependencyProperty.Register(
            "IsContentValid", typeof(bool), typeof(GridViewEditorPresenter), new PropertyMetadata(true, OnValidationChanged));

        /// <summary>
        /// Shares the callback with IsContentValidProperty, so a new message refreshes the tooltip
        /// even when validity stays the same.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
            "ErrorMessage", typeof(string), typeof(GridViewEditorPresenter), new PropertyMetadata(null, OnValidationChanged));

        static GridViewEditorPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewEditorPresenter), new FrameworkPropertyMetadata(typeof(GridViewEditorPresenter)));
        }

        public GridViewEditorPresenter()
        {
            // Keeps the presenter itself out of tab navigation, leaving the hosted editor as the
            // stop.
            this.IsTabStop = false;
        }

        public bool IsContentValid
        {
            get { return (bool)this.GetValue(IsContentValidProperty); }
            set { this.SetValue(IsContentValidProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)this.GetValue(ErrorMessageProperty); }
            set { this.SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// Shows the valid or invalid state, with the error as tooltip.
        /// </summary>
        internal void ChangeVisualState()
        {
            VisualStateManager.GoToState(this, this.IsContentValid ? "Valid" : "InvalidUnfocused", true);
            // Shows a tooltip only when the content is invalid and the message is non-empty. For
            // example, IsContentValid false with ErrorMessage "" gives a null tooltip.
            this.ToolTip = this.IsContentValid || string.IsNullOrEmpty(this.ErrorMessage) ? null : this.ErrorMessage;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Property changes made before the template existed may have found no states to go to,
            // so the current state is applied again here.
            this.ChangeVisualState();
        }

        private static void OnValidationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewEditorPresenter)d).ChangeVisualState();
        }
    }
}
