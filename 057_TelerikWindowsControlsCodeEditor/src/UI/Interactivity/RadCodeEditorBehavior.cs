using System;
using System.Windows;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI.Interactivity
{
    /// <summary>
    /// Provides basic support for a behavior that can be attached to a <see cref="RadCodeEditor"/>.
    /// </summary>
    public abstract class RadCodeEditorBehavior : DependencyObject
    {
        /// <summary>
        /// Host element.
        /// </summary>
        private RadCodeEditor associatedEditor;

        /// <summary>
        /// Occurs when <see cref="AssociatedEditor"/> is changed.
        /// </summary>
        public EventHandler AssociatedEditorChanged;

        /// <summary>
        /// Gets the host of the behavior.
        /// </summary>
        public RadCodeEditor AssociatedEditor
        {
            get
            {
                return this.associatedEditor;
            }
        }

        /// <summary>
        /// Attaches the behavior to the specified editor.
        /// </summary>      
        public void Attach(RadCodeEditor editor)
        {           
            Guard.ThrowExceptionIfNull(editor, "editor");

            // Attaching again to the same editor does nothing and raises no events.
            if (editor != this.AssociatedEditor)
            {
                if (this.AssociatedEditor != null)
                {
                    // Only one host is allowed at a time; Detach must clear the current one before
                    // the behavior is attached elsewhere.
                    throw new InvalidOperationException("Cannot host behavior multiple times.");
                }

                this.associatedEditor = editor;
                // The changed event fires before OnAttached, so listeners already see the new
                // editor when the override runs.
                this.OnAssociatedEditorChanged();
                this.OnAttached();
            }
        }

        /// <summary>
        /// Called when a behavior is attached to editor.
        /// </summary>
        protected virtual void OnAttached()
        {            
        }

        /// <summary>
        /// Detach current behavior from editor.
        /// </summary>
        public void Detach()
        {
            // OnDetaching runs while AssociatedEditor is still set, so overrides can unhook from
            // the editor. The changed event is raised even if the behavior was never attached.
            this.OnDetaching();
            this.associatedEditor = null;
            this.OnAssociatedEditorChanged();           
        }

        /// <summary>
        /// Called when a behavior is being detached from editor.
        /// </summary>       
        protected virtual void OnDetaching()
        {            
        }

        /// <summary>
        /// Raises <see cref="AssociatedEditorChanged"/> event.
        /// </summary>
        private void OnAssociatedEditorChanged()
        {
            // The field is a public delegate and not an event, so outside code can replace or
            // invoke it directly.
            if (this.AssociatedEditorChanged != null)
            {
                this.AssociatedEditorChanged(this, EventArgs.Empty);
            }
        }
    }
}
