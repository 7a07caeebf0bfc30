namespace Telerik.BlackDragon.Client.UI.Services.Implementation
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using Microsoft.Win32;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Asks the user for files and folders with the system's dialogs; a cancelled dialog gives no entry.
    /// </summary>
    [Export(typeof(IFileDialogService))]
    public class FileDialogService : IFileDialogService
    {
        public IEnumerable<IFileSystemEntry> BrowseForFiles(bool allowMultiselect, params FileTypeFilter[] filters)
        {
            var dialog = new OpenFileDialog { Multiselect = allowMultiselect, Filter = GetFilter(filters) };
            if (dialog.ShowDialog() != true)
            {
                return Enumerable.Empty<IFileSystemEntry>();
            }

            return dialog.FileNames.Select(fileName => (IFileSystemEntry)new FileInfoWrapper(new FileInfo(fileName))).ToArray();
        }

        public IFileSystemEntry BrowseForFolder(string selectedPath, string description)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = selectedPath, Description = description })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }

                return new FileInfoWrapper(new System.IO.DirectoryInfo(dialog.SelectedPath));
            }
        }

        /// <summary>
        /// Null when the user cancels.
        /// </summary>
        public Stream OpenWrite(string fileName, params FileTypeFilter[] filters)
        {
            var entry = this.BrowseForFileToSave(fileName, filters);
            return entry == null ? null : File.Open(entry.FullPath, FileMode.Create, FileAccess.Write);
        }

        public IFileSystemEntry BrowseForFileToSave(string fileName, params FileTypeFilter[] filters)
        {
            var dialog = new SaveFileDialog { FileName = fileName, Filter = GetFilter(filters) };
            if (dialog.ShowDialog() != true)
            {
                return null;
            }

            return new FileInfoWrapper(new FileInfo(dialog.FileName));
        }

        /// <summary>
        /// No filters gives every file.
        /// </summary>
        private static string GetFilter(IEnumerable<FileTypeFilter> filters)
        {
            var all = (filters ?? Enumerable.Empty<FileTypeFilter>()).DefaultIfEmpty(new FileTypeFilter());
            return string.Join("|", all.Select(filter => filter.ToString()));
        }
    }
}
