/*
 * Casts the context's project to the requested type; an incompatible type throws
 * InvalidCastException.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public static class ProjectContextExtensions
    {
        public static TProject GetProject<TProject>(this IProjectContext projectContext)
        {
            return (TProject)projectContext.Project;
        }
    }
}
