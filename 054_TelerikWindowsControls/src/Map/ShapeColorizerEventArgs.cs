namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Event arguments when a shape colorizer event is raised.
    /// </summary>
    public class ShapeColorizerEventArgs : EventArgs
    {
        private IEnumerable<object> items;

        /// <summary>
        /// The list is held as given, not copied.
        /// </summary>
        internal ShapeColorizerEventArgs(IEnumerable<object> list)
        {
            this.items = list;
        }

        /// <summary>
        /// Gets the shape items appropriate for the requested row highlighting.
        /// </summary>
        public IEnumerable<object> Items
        {
            get
            {
                return this.items;
            }
        }
    }
}
