namespace Telerik.Windows.Controls.GridView
{
    using Telerik.Windows.Data;
    using System;

    /// <summary>
    /// Contains information about grouping action requests.
    /// </summary>
    internal class RequestGroupActionEventArgs : RadRoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestGroupActionEventArgs"/> class.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="requestType">Type of the request.</param>
        public RequestGroupActionEventArgs(IGroupDescriptor descriptor, GroupingActionRequestType requestType)
        {
            // A descriptor is required; the request type has no such check.
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            this.GroupDescriptor = descriptor;
            this.RequestType = requestType;
        }

        /// <summary>
        /// Gets the group descriptor associated with the current grouping action.
        /// </summary>
        /// <value>The group descriptor.</value>
        public IGroupDescriptor GroupDescriptor { get; private set; }

        /// <summary>
        /// Gets the type of the request.
        /// </summary>
        /// <value>The type of the request.</value>
        public GroupingActionRequestType RequestType { get; private set; }
    }
}
