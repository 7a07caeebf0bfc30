// Stand-in for the project-system base's launcher contract (Microsoft.VisualStudioTools.Project.IProjectLauncher):
// what a project node returns to start or debug the project.
namespace Microsoft.VisualStudioTools.Project
{
    public interface IProjectLauncher
    {
        int LaunchProject(bool debug);

        int LaunchFile(string file, bool debug);
    }
}
