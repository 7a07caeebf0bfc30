/*
 * Read-only user name, email, home path and root path handed to a version control provider.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    public interface IVersionControlContext
    {
        string UserName { get; }

        string UserEmail { get; }

        string HomePath { get; }

        string RootPath { get; }
    }
}
