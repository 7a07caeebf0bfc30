// Stand-in for the project-system base's code browsing library manager (Microsoft.VisualStudioTools.Navigation.ILibraryManager):
// the service type a project names for its object browser library. No member of it is called here.
namespace Microsoft.VisualStudioTools.Navigation
{
    public interface ILibraryManager
    {
    }
}
