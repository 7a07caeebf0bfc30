/*
 * Event arguments for shape reading: the completion arguments carry the reading error and an
 * internally set user state. The preview variant adds the list of created elements, passed before
 * the reader adds them to a layer.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Only code in this assembly can create these arguments.
    /// </summary>
    public class ReadShapesCompletedEventArgs : EventArgs
    {
        private Exception error;

        internal ReadShapesCompletedEventArgs(Exception exception)
        {
            this.error = exception;
        }

        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
        /// <summary>
        /// Set only inside this assembly; read-only to handlers.
        /// </summary>
        public object UserState
        {
            get;
            internal set;
        }
    }

    public class PreviewReadShapesCompletedEventArgs : ReadShapesCompletedEventArgs
    {
        /// <summary>
        /// The same list instance the reader was given, exposed so handlers can inspect or change
        /// it.
        /// </summary>
        private List<FrameworkElement> items;

        internal PreviewReadShapesCompletedEventArgs(Exception exception, List<FrameworkElement> list)
            : base(exception)
        {
            this.items = list;
        }

        public List<FrameworkElement> Items
        {
            get { return this.items; }
        }
    }
}
