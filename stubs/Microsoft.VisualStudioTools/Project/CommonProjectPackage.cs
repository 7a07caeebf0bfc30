// Stand-in for the project-system base's package class (Microsoft.VisualStudioTools.Project.CommonProjectPackage):
// the Visual Studio package that a language project system derives from and hands to its project factories.
using Microsoft.VisualStudio.Shell;

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// Base of a package that brings its own project types. The derived package creates its
    /// project factories and registers them with the shell.
    /// </summary>
    public abstract class CommonProjectPackage : AsyncPackage
    {
        /// <summary>
        /// The derived package's own start, which it runs from InitializeAsync on the main thread; the shell's part of
        /// the start (the sealed Initialize of AsyncPackage) has run when the package was sited.
        /// </summary>
        protected new virtual void Initialize()
        {
        }
    }
}
