/*
 * Bit flags for package.json state that combine with OR; for example, Invalid | DependenciesAdded
 * equals 0x3, while None is zero.
 */
using System;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    [Flags]
    public enum PackageJsonFlags
    {
        None = 0,
        Invalid = 0x1,
        DependenciesAdded = 0x2,
        DependenciesRemoved = 0x4,
        DependenciesVersionChanged = 0x8,
    }
}
