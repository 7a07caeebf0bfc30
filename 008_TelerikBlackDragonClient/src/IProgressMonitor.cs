/*
 * Starts a named interactive task, detailed or not, and returns its descriptor.
 */
namespace Telerik.BlackDragon.Client
{
    public interface IProgressMonitor
    {
        IInteractiveTaskDescriptor BeginTask(string identifier, bool isDetailed);
    }
}
