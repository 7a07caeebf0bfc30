/*
 * Describes an available workspace upgrade: its name, description, documentation URL and whether
 * it is mandatory.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class WorkspaceUpgradeInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string DocumentationUrl { get; set; }

        public bool Mandatory { get; set; }
    }
}
