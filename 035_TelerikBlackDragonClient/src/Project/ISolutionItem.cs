/*
 * Declares an item in a solution, with a settable parent container and its owning solution.
 */
namespace Telerik.BlackDragon.Client.Project
{
    public interface ISolutionItem : IDocumentItem, IFileSystemObject
    {
        string Name { get; }

        ISolutionItemContainer Parent { get; set; }

        ISolution Solution { get; }
    }
}
