/*
 * Describes a settings category by its name and an integer priority.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    public interface IConfigurationCategoryDescriptor
    {
        string Category { get; }

        int Priority { get; }
    }
}
