using System;

namespace Telerik.Windows.Controls.GridView
{
    using System.Windows;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Carries the exception and the row of a data error raised during row editing.
    /// </summary>
    public class DataErrorEventArgs : RadRoutedEventArgs
    {
        public DataErrorEventArgs(RoutedEvent routedEvent, Exception exception, GridViewRow row)
            : base(routedEvent)
        {
            this.Exception = exception;
            this.Row = row;
        }

        /// <summary>
        /// Set only through the constructor.
        /// </summary>
        public Exception Exception { get; private set; }

        public GridViewRow Row { get; private set; }

        /// <summary>
        /// Indicates whether the grid should stay in edit mode for the row that specified the data error exception. By default, it is set to false.
        /// </summary>
        public bool KeepRowInEditMode
        {
            get;
            set;
        }
    }
}
