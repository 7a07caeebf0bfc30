/*
 * Lists the two Kendo package kinds: Professional and Core.
 */
using Telerik.BlackDragon.Common.Data.KendoService;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public enum KendoPackageType
    {
        Professional,
        Core
    }
}
