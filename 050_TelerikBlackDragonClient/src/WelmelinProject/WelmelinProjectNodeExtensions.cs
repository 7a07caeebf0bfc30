/*
 * Extension methods on WelmelinProjectNode that open items and convert paths between the local
 * project folder and the project's RemoteRelativePath. ResolveAbsolutePathToRemoteCodePath removes
 * ProjectFolder and adds RemoteRelativePath in front. ResolveLocalFile does the reverse: it
 * removes RemoteRelativePath and adds ProjectFolder in front.
 */
using System.IO;
using EnvDTE;
using Telerik.BlackDragon;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.Core;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;
using Microsoft.VisualStudioTools.Project;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public static class WelmelinProjectNodeExtensions
    {
        /// <summary>
        /// The cast to ProjectNode calls the base class's two-argument OpenItem, with false as the
        /// second argument.
        /// </summary>
        public static void OpenItem(this WelmelinProjectNode projectNode, string fullFilePath)
        {
            ((ProjectNode)projectNode).OpenItem(fullFilePath, false);
        }

        public static string ResolveRelativePathToRemotePath(this WelmelinProjectNode project, string path)
        {
            // For RemoteRelativePath "remote" and path "www\index.html", this returns
            // "remote\www\index.html". Path.Combine returns path unchanged if it is rooted.
            return Path.Combine(project.RemoteRelativePath, path);
        }

        public static FileSystemReference ResolveAbsolutePathToRemoteCodePath(this WelmelinProjectNode project, FileSystemReference fileSystemReference)
        {
            FileSystemReference basePath = FileSystemReference.FromPath(project.ProjectFolder);

            // The reference is expressed relative to ProjectFolder before it is joined onto
            // RemoteRelativePath.
            string relativeCodeFilePath = fileSystemReference.CreateRelativePath(basePath);
            FileSystemReference tamProjectFolder = FileSystemReference.FromPath(Path.Combine(project.RemoteRelativePath, relativeCodeFilePath));
            return tamProjectFolder;
        }

        public static string ResolveLocalFile(this WelmelinProjectNode project, FileSystemReference reference)
        {
            // RemoteRelativePath is treated as a directory so the reference can be expressed
            // relative to it.
            FileSystemReference relativeCodePath = FileSystemReference.CreateDirectory(project.RemoteRelativePath);
            string relativeFilePath = reference.CreateRelativePath(relativeCodePath);

            // The relative path is joined onto ProjectFolder. If it came back rooted, Path.Combine
            // would return it unchanged instead of placing it under ProjectFolder.
            return Path.Combine(project.ProjectFolder, relativeFilePath);
        }
    }
}
