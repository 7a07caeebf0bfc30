/*
 * Narrows the generic container to project items and adds a CanAddChild flag.
 */
namespace Telerik.BlackDragon.Client.Project
{
	public interface IProjectItemContainer : IDocumentItemContainer<IProjectItem>
	{
		bool CanAddChild { get; }
	}
}
