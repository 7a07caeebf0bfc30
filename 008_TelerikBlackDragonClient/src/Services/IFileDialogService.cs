/*
 * File dialogs for picking files, a folder or a save target, or opening a write stream, each with
 * optional params file-type filters.
 */
using System.Collections.Generic;
using System.IO;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IFileDialogService
    {
        IEnumerable<IFileSystemEntry> BrowseForFiles(bool allowMultiselect, params FileTypeFilter[] filters);

        IFileSystemEntry BrowseForFolder(string selectedPath, string description);

        Stream OpenWrite(string fileName, params FileTypeFilter[] filters);

        IFileSystemEntry BrowseForFileToSave(string fileName, params FileTypeFilter[] filters);
    }
}
