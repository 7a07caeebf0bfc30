/*
 * Declares a source for the extension's resources folder path.
 */
namespace Telerik.BlackDragon.Client.Intellisense
{
    public interface IResourcesService
    {
        string GetExtensionResourcesFolder();
    }
}
