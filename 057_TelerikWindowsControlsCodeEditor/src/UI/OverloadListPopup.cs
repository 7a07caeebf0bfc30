using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Representation of the popup containing the parameter completions for methods.
    /// </summary>
    public class OverloadListPopup : IntelliPromptBase
    {
        /// <summary>
        /// Overload list presenter
        /// </summary>
        private readonly OverloadListPresenter overloadListPresenter;

        /// <summary>
        /// Initializes a new instance of the OverloadListPopup class.
        /// </summary>
        /// <param name="codeEditor">Instance of the code editor</param>
        public OverloadListPopup(RadCodeEditor codeEditor)
            : base(codeEditor)
        {
            // The presenter is created before it is made the child, so the popup content and the
            // selection handler always refer to the same instance.
            this.overloadListPresenter = new OverloadListPresenter();

            this.Child = this.overloadListPresenter;
            // Any change of the selected overload hands focus back to the caret, so typing
            // continues in the editor while the popup is open.
            this.overloadListPresenter.SelectedItemPropertyChanged += this.OverloadListPresenter_SelectedItemPropertyChanged;
        }

        /// <summary>
        /// Gets the presenter of the popup.
        /// </summary>
        public OverloadListPresenter Presenter
        {
            get
            {
                return this.overloadListPresenter;
            }
        }

        /// <summary>
        /// Overridden KeyDown handler of the code editor
        /// </summary>
        /// <param name="sender">Element that sends the notification</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Intellisense: Not handling the e.OriginalArgs because the event is thrown by RadCodeEditor.UI.InputManager which always sets them")]
        protected override void HandleCodeEditorKeyDown(object sender, PreviewCodeEditorKeyEventArgs e)
        {
            // Arrow keys are taken only while the popup is shown and nobody else has handled them,
            // so they move the caret normally at other times.
            if (this.IsVisible && !e.OriginalArgs.Handled)
            {
                switch (e.Key)
                {
                    case Key.Down:
                        this.Presenter.IncreaseSelectedIndex();
                        // Marking the key handled stops the editor from also moving the caret one
                        // line up or down.
                        e.OriginalArgs.Handled = true;
                        break;
                    case Key.Up:
                        this.Presenter.DecreaseSelectedIndex();
                        e.OriginalArgs.Handled = true;
                        break;
                }
            }

            // The base handler runs for every key, including Up and Down, so shared popup key
            // handling is kept.
            base.HandleCodeEditorKeyDown(sender, e);
        }

        /// <summary>
        /// Handles the SelectedItemPropertyChanged event of the overloadListPresenter.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Intellisense: Not checking because parameters are validated by the event raiser")]
        private void OverloadListPresenter_SelectedItemPropertyChanged(object sender, EventArgs e)
        {
            if (this.Editor.EditorPresenter != null)
            {
                // The presenter may not exist yet, so the focus request is skipped in that case.
                this.Editor.EditorPresenter.FocusCaret();
            }
        }

        protected override void Reset()
        {
            // The base reset comes first, then the overload selection goes back to its start so
            // the next showing does not keep the old index.
            base.Reset();
            this.Presenter.ResetSelectedIndex();
        }
    }
}
