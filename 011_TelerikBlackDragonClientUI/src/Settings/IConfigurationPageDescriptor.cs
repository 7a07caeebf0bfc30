/*
 * Describes a settings page by key, display name, parent key, category, priority and default flag,
 * and creates the page itself on request.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    public interface IConfigurationPageDescriptor
    {
        string PageKey { get; }

        string PageName { get; }

        string ParentPageKey { get; }

        string Category { get; }

        IConfigurationPage CreatePage();

        int PagePriority { get; }

        bool IsDefault { get; }
    }
}
