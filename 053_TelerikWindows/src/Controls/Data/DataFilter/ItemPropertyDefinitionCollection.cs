namespace Telerik.Windows.Controls.Data.DataFilter
{
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a collection of <see cref="ItemPropertyDefinition"/>.
    /// </summary>
    public class ItemPropertyDefinitionCollection : ObservableItemCollection<ItemPropertyDefinition>
    {
    }
}
