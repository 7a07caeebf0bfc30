/*
 * Keeps the layer named "Selection" current by subscribing to the associated editor's
 * selection-change event and calling UpdateUI each time it fires.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    using System;
    internal class SelectionUILayer : UILayer
    {
        public override string Name
        {
            get
            {
                return "Selection";
            }
        }
        protected override void OnAssociatedEditorChanged(RadCodeEditor oldEditor, RadCodeEditor newEditor)
        {
            // Unsubscribing from the old editor first stops a replaced editor from still
            // triggering updates on this layer; either editor may be null, which both helpers
            // skip.
            this.DetachFromEditorEvents(oldEditor);
            this.AttachToEditorEvents(newEditor);
        }
        void AttachToEditorEvents(RadCodeEditor editor)
        {
            if (editor != null)
            {
                editor.Selection.SelectionChanged += this.Selection_SelectionChanged;
            }
        }
        void DetachFromEditorEvents(RadCodeEditor editor)
        {
            if (editor != null)
            {
                editor.Selection.SelectionChanged -= this.Selection_SelectionChanged;
            }
        }
        void Selection_SelectionChanged(object sender, EventArgs e)
        {
            this.UpdateUI();
        }
    }
}
