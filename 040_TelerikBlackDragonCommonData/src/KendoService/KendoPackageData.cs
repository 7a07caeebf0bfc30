/*
 * Name and version string of a package, both kept as plain text.
 */
namespace Telerik.BlackDragon.Common.Data.KendoService
{
    public class KendoPackageData
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
