using System;
using System.Windows;
using Telerik.Windows.Controls.Filtering.Editors;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// Provides information about the <see cref="DataFilter.EditorCreated"/> event.
    /// </summary>
    public class EditorCreatedEventArgs : EventArgs
    {
        private readonly FrameworkElement editor;
        private readonly ItemPropertyDefinition itemPropertyDefinition;
        
        /// <summary>
        /// Gets the editor for the created filter item.
        /// </summary>
        public FrameworkElement Editor
        {
            get
            {
                return this.editor;
            }
        }

        /// <summary>
        /// Gets the property definition for which the filter is created.
        /// </summary>
        public ItemPropertyDefinition ItemPropertyDefinition
        {
            get
            {
                return this.itemPropertyDefinition;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorCreatedEventArgs"/> class.
        /// </summary>
        /// <param name="editor">
        /// The editor that will be used for the creation of the filter.
        /// </param>
        /// <param name="itemPropertyDefinition">
        /// The item property definition for which the editor is created
        /// </param>
        public EditorCreatedEventArgs(FrameworkElement editor, ItemPropertyDefinition itemPropertyDefinition)
        {
            // Both arguments are required, so handlers can use Editor and ItemPropertyDefinition
            // without checking for null.
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            this.editor = editor;

            if (itemPropertyDefinition == null)
            {
                throw new ArgumentNullException("itemPropertyDefinition");
            }
            this.itemPropertyDefinition = itemPropertyDefinition;
        }
    }
}
