/*
 * Returns a Node tool's path and the Node tools folder path.
 */
namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    public interface INodeToolsBootstrapper
    {
        string GetToolPath(NodeTool tool);

        string GetNodeToolsFolderPath();
    }
}
