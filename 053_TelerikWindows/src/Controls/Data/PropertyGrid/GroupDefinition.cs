using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a dependendency object that describes PropertyGrid Group
    /// </summary>
    public class GroupDefinition : DependencyObject, INotifyPropertyChanged
    {
        private string displayName;
        private int orderIndex;
        private bool isExpanded;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupDefinition" /> class.
        /// </summary>
        /// <param name="key">The key of the group that is spectied by the properties.</param>
        /// <param name="elements">The properties of the group.</param>
        public GroupDefinition(object key, IEnumerable<PropertyDefinition> elements)
        {
            // Key and Elements are fixed at construction; only the display and ordering properties
            // can change afterwards.
            this.Key = key;
            this.Elements = elements;
            // Groups start expanded.
            this.IsExpanded = true;
            if (key!=null)
            {
                this.DisplayName = key.ToString();
            }
        }

        public object Key { get; private set; }

        public IEnumerable<PropertyDefinition> Elements { get; private set; }

        /// <summary>
        /// Gets or sets the name of the property that will be displayed in the grid.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                // These setters raise PropertyChanged even when the new value equals the old one.
                this.displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }
        /// <summary>
        /// Gets or sets the index used for ordering properties in the grid.
        /// </summary>
        /// <value>The index of the order.</value>
        public int OrderIndex
        {
            get
            {
                return this.orderIndex;
            }
            set
            {
                this.orderIndex = value;
                this.OnPropertyChanged("OrderIndex");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                this.isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when the value of a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
