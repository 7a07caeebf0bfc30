/*
 * Builds documentation links, either from a path or from a page key.
 */
namespace Telerik.BlackDragon.Client.Documentation
{
    public interface IDocumentationLinksService
    {
        string GetLink(string path);
        string GetLinkForPage(string pageKey);
    }
}
