// Stand-in for the project-system base's package class (Microsoft.VisualStudioTools.Project.CommonProjectPackage):
// the Visual Studio package that a language project system derives from and hands to its project factories.
using Microsoft.VisualStudio.Shell;

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// Base of a package that brings its own project types. The derived package creates its
    /// project factories and registers them with the shell.
    /// </summary>
    public abstract class CommonProjectPackage : Package
    {
    }
}
