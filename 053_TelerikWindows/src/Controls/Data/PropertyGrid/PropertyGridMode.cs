/*
 * Two property grid modes: flat, or with nested properties.
 */
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public enum PropertyGridMode
    {
        FlatMode,
        NestedPropertiesMode
    }
}
