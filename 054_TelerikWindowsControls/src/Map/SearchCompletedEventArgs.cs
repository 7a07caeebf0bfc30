using System;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a search completed event args.
    /// </summary>
    public class SearchCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        /// <value>The response.</value>
        public SearchResponse Response { get; set; }        
    }
}
