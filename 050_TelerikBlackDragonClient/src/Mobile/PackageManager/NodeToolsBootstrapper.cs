using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    /// <summary>
    /// The node tools of this machine (a plain stand-in: Node.js does not ship with the package): the folder on PATH
    /// that holds the node program, and each tool's program in that folder.
    /// </summary>
    [Export(typeof(INodeToolsBootstrapper))]
    internal class NodeToolsBootstrapper : INodeToolsBootstrapper
    {
        private static readonly bool isWindows = Path.DirectorySeparatorChar == '\\';

        public string GetToolPath(NodeTool tool)
        {
            var folder = this.GetNodeToolsFolderPath();
            if (folder == null)
            {
                throw new FileNotFoundException("Node.js is not installed: no folder on PATH holds " + GetToolFileName(NodeTool.Node) + ".");
            }

            return Path.Combine(folder, GetToolFileName(tool));
        }

        /// <summary>
        /// Null when no folder on PATH holds the node program.
        /// </summary>
        public string GetNodeToolsFolderPath()
        {
            var folders = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator);
            return folders.Select(folder => folder.Trim('"'))
                          .FirstOrDefault(folder => folder.Length > 0 && File.Exists(Path.Combine(folder, GetToolFileName(NodeTool.Node))));
        }

        private static string GetToolFileName(NodeTool tool)
        {
            switch (tool)
            {
                case NodeTool.Node:
                    return isWindows ? "node.exe" : "node";
                case NodeTool.Npm:
                    return isWindows ? "npm.cmd" : "npm";
                case NodeTool.Bower:
                    return isWindows ? "bower.cmd" : "bower";
                default:
                    throw new ArgumentOutOfRangeException(nameof(tool), tool, "No program of the node tools has this name.");
            }
        }
    }
}
