using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a collection of <see cref="GroupDefinition"/>. 
    /// </summary>
    public class GroupDefinitionsCollection : ReadOnlyCollection<GroupDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the GroupDefinitionsCollection class.
        /// </summary>
        /// <param name="list">The list of <see cref="GroupDefinition"/>.</param>
        public GroupDefinitionsCollection(IList<GroupDefinition> list)
            : base(list)
        {
            // Suspend and resume reach the wrapped list only when it is an
            // ObservableItemCollection; for any other list this field stays null.
            this.sourceCollection = list as ObservableItemCollection<GroupDefinition>;
        }

        private ObservableItemCollection<GroupDefinition> sourceCollection;
        /// <summary>
        /// Gets or sets the collection used for generating content when the collection is not empty.
        /// </summary>
        /// <value>The source collection of the <see cref="GroupDefinition"/></value>
        internal ObservableItemCollection<GroupDefinition> SourceCollection
        {
            get
            {
                // When the list given was not observable, a new empty collection is made here, so
                // suspending and resuming then has no effect on the visible items.
                if (this.sourceCollection == null)
                {
                    this.sourceCollection = new ObservableItemCollection<GroupDefinition>();
                }

                return this.sourceCollection;
            }
            private set
            {
                this.sourceCollection = value;
            }
        }

        /// <summary>
        /// Prevents all events from being fired for all property changes until <see cref="ResumeNotifications()" /> is called.
        /// </summary>
        public void SuspendNotifications()
        {
            this.SourceCollection.SuspendNotifications();
        }

        /// <summary>
        /// Restarts all events firing for all property changes.
        /// </summary>
        public void ResumeNotifications()
        {
            this.SourceCollection.ResumeNotifications();
        }
    }
}
