/*
 * Carries one ItemPropertyDefinition for which an editor is wanted and receives the editor a
 * handler builds for it. Both values are null-guarded: the constructor rejects a null definition,
 * and the Editor setter rejects a null editor, so a handler that assigns Editor always supplies an
 * element.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    internal class RequestEditorEventArgs : RadRoutedEventArgs
    {
        private ItemPropertyDefinition itemPropertyDefinition;
        private FrameworkElement editor;

        public ItemPropertyDefinition ItemPropertyDefinition
        {
            get
            {
                return this.itemPropertyDefinition;
            }
        }

        public FrameworkElement Editor
        {
            get
            {
                return editor;
            }
            set
            {
                // A handler may leave Editor unset, in which case the getter returns null, but it
                // cannot clear an editor by assigning null.
                if (value == null)
                {
                    throw new ArgumentNullException("Editor");
                }

                this.editor = value;
            }
        }

        public RequestEditorEventArgs(ItemPropertyDefinition itemPropertyDefinition)
        {
            if (itemPropertyDefinition == null)
            {
                throw new ArgumentNullException("itemPropertyDefinition");
            }

            this.itemPropertyDefinition = itemPropertyDefinition;
        }
    }
}
