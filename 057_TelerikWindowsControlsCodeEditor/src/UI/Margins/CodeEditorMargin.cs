/*
 * Abstract ContentControl tied to a RadCodeEditor. The constructor rejects a null editor, keeps
 * the control out of keyboard tab navigation, and remeasures it whenever the editor's scale factor
 * changes. Both UpdateUI overloads route to UpdateUIOverride; the parameterless one builds a
 * UIUpdateContext from the editor's EditorPresenter.
 */
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.CodeEditor.UI.Margins
{
    public abstract class CodeEditorMargin : ContentControl
    {
        private readonly RadCodeEditor editor;

        public RadCodeEditor Editor
        {
            get
            {
                return this.editor;
            }
        }

        public CodeEditorMargin(RadCodeEditor editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            this.IsTabStop = false;
            this.editor = editor;

            this.Editor.ScaleFactorChanged += (s, e) =>
            {
                InvalidateMeasure();
            };
        }

        public void UpdateUI()
        {
            this.UpdateUIOverride(new UIUpdateContext(this.editor.EditorPresenter));
        }

        public void UpdateUI(UIUpdateContext updateContext)
        {
            this.UpdateUIOverride(updateContext);
        }

        protected abstract void UpdateUIOverride(UIUpdateContext updateContext);
    }
}
