using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines category.
    /// </summary>
    public class Category
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
    }

    /// <summary>
    /// Defines collection of categories.
    /// </summary>
    public class CategoryCollection : ObservableCollection<Category>
    {
    }
}
