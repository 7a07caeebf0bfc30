using System.Windows;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.CodeEditor.UI;
using Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt
{
    /// <summary>
    /// Holds the completion and overload popups of one editor.
    /// </summary>
    public class CodeEditorIntelliPrompts
    {
        private readonly RadCodeEditor associatedEditor;
        private CompletionListPopup completionListWindow;
        private OverloadListPopup overloadListWindow;

        /// <summary>
        ///  Gets or sets the completion list window.
        ///  
        ///  If there is already a window associated with the code-editor instance, it is closed before re-definition.
        /// </summary>
        public CompletionListPopup CompletionListWindow
        {
            get
            {
                return this.completionListWindow;
            }
            set
            {
                // Assigning the same popup again does nothing, so an open popup is not closed by
                // accident.
                if (this.completionListWindow != value)
                {
                    if (this.completionListWindow != null)
                    {
                        // The replaced popup is closed, so it never stays open without an owner. A
                        // null value only closes the current one.
                        this.completionListWindow.Close();
                    }

                    this.completionListWindow = value;
                }
            }
        }

        /// <summary>
        ///  Gets or sets the overload list window.
        ///  
        ///  If there is already a window associated with the code-editor instance, it is closed before re-definition.
        /// </summary>
        public OverloadListPopup OverloadListWindow
        {
            get
            {
                return this.overloadListWindow;
            }
            set
            {
                if (this.overloadListWindow != value)
                {
                    if (this.overloadListWindow != null)
                    {
                        // Same rule as the completion window: the old popup is closed before it is
                        // replaced.
                        this.overloadListWindow.Close();
                    }

                    this.overloadListWindow = value;
                }
            }
        }

        #region Constructors
        public CodeEditorIntelliPrompts(RadCodeEditor associatedEditor)
        {
            Guard.ThrowExceptionIfNull(associatedEditor, "associatedEditor");
            this.associatedEditor = associatedEditor;
            // The popups are created here, so both properties are non-null after construction
            // unless someone later sets them to null.
            this.InitializeIntelliPromptWindows();
        }
        #endregion

        private void InitializeIntelliPromptWindows()
        {
            this.CompletionListWindow = new CompletionListPopup(this.associatedEditor);
            this.OverloadListWindow = new OverloadListPopup(this.associatedEditor);
        }
    }
}
