/*
 * Lists the files under a root folder by walking the registered project nodes instead of the disk.
 * Projects are kept when their reference passes IsAncestorOrSelf against the root. Each kept
 * project's file nodes with a non-empty Url become references, and only those that the root's
 * IsAncestorOf accepts are returned.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(IFileEnumerationService))]
    class FileEnumerationService : IFileEnumerationService
    {
        [Import]
        public IWelmelinProjectRegistry WelmelinProjectRegistry { get; set; }

        public IEnumerable<FileSystemReference> GetFiles(FileSystemReference rootReference)
        {
            // The query is deferred, so the registry is read again each time the result is
            // enumerated.
            return this.WelmelinProjectRegistry.Items
                .Where(projectNode => projectNode.FileSystemReference.IsAncestorOrSelf(rootReference))
                .SelectMany(projectNode => projectNode.AllNodes.OfType <FileNode>())
                .Where(fileNode => !string.IsNullOrEmpty(fileNode.Url))
                .Select(fileNode => FileSystemReference.Create(fileNode.Url))
                .Where(fileReference => rootReference.IsAncestorOf(fileReference));
        }
    }
}
