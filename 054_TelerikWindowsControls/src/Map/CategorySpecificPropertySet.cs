using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a set of custom properties (additional info) relative to a Category.
    /// </summary>
    public class CategorySpecificPropertySet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CategorySpecificPropertySet" /> class.
        /// </summary>
        public CategorySpecificPropertySet()
        {
            // Properties is never null and is filled in place by the search provider.
            this.Properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets or sets the name of the category.
        /// </summary>
        /// <value>The name of the category.</value>
        public string CategoryName { get; set; }

        /// <summary>
        /// Gets the set of custom <see cref="T:System.String"/>, <see cref="T:System.Object"/> pairs.
        /// </summary>
        /// <value>The Properties.</value>
        public Dictionary<string, object> Properties { get; private set; }
    }
}
