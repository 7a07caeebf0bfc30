namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Windows;

    /// <summary>
    /// Contains information about a field filter editor element which is created through the <see cref="RadGridView.FieldFilterEditorCreated"/> event
    /// of a <see cref="RadGridView"/> control.
    /// </summary>
    public class EditorCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorCreatedEventArgs"/> class.
        /// </summary>
        public EditorCreatedEventArgs(GridViewColumn column, FrameworkElement editor)
            : base()
        {
            // Either argument may be null; nothing is checked here.
            this.Column = column;
            this.Editor = editor;
        }

        /// <summary>
        /// Gets the column for which the filter editor was created.
        /// </summary>
        public GridViewColumn Column { get; private set; }

        /// <summary>
        /// Gets the editor element.
        /// </summary>
        public FrameworkElement Editor { get; private set; }
    }
}
