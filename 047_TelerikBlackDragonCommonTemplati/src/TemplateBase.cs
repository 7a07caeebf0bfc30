/*
 * Expands a zipped Visual Studio template into files under a root directory. A subclass supplies
 * the archive and the built-in arguments, and the archive and its parsed .vstemplate are loaded on
 * first use and then cached. Expand adds the template's custom parameters to the arguments and
 * calls ExpandCore, which walks items and folders. It reads each source entry from the archive,
 * substitutes parameters through TemplateParser when the item asks for it, and writes through the
 * virtual CreateFile and CreateProjectItem hooks. CreateDirectory and CreateFile reject paths that
 * resolve outside RootDirectoryPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Templating.VisualStudio;

using SharpCompress.Archives;

namespace Telerik.BlackDragon.Common.Templating
{
    public abstract class TemplateBase : IDisposable
    {
        private VSTemplate vsTemplate;
        /// <summary>
        /// Stays null until Archive is first read, so Dispose only releases an archive that was
        /// actually opened.
        /// </summary>
        private IArchive zipArchive;

        protected abstract IArchive GetTemplatePackage();

        protected abstract IEnumerable<TemplateArgument> GetArguments();

        /// <summary>
        /// Deferred query over the top-level items, with target names expanded using GetArguments
        /// only. Custom parameters are not added here, unlike in Expand.
        /// </summary>
        public IEnumerable<ITemplateItem> Items
        {
            get
            {
                var arguments = this.GetArguments();

                var items = this.VSTemplate.TemplateContent.Items
                            .OfType<VSTemplateTemplateContentProjectItem>()
                            .Select(item => new TemplateItem() 
                            {
                                ItemType = item.ItemType,
                                Value = ExpandTargetFileName(item, arguments)
                            });

                return items;
            }
        }

        /// <summary>
        /// Parsed on first access from the archive's single .vstemplate entry and reused after
        /// that.
        /// </summary>
        protected VSTemplate VSTemplate
        {
            get
            {
                if (this.vsTemplate == null)
                {
                    this.vsTemplate = TemplateHelper.ExtractVSTemplate(this.Archive);
                }

                return this.vsTemplate;
            }
        }

        protected IArchive Archive
        {
            get
            {
                if (this.zipArchive == null)
                {
                    this.zipArchive = this.GetTemplatePackage();
                }

                return this.zipArchive;
            }
        }

        /// <summary>
        /// Base directory for all writes. When it is null or empty, CombineWithinRoot checks
        /// against the current working directory.
        /// </summary>
        protected string RootDirectoryPath
        {
            get;
            set;
        }

        protected virtual void CreateDirectory(string relativePath)
        {
            string fullPath = this.CombineWithinRoot(relativePath);
            CreateDirectorySafe(fullPath);
        }

        /// <summary>
        /// Creates any missing parent directories and then overwrites the file with the given
        /// bytes.
        /// </summary>
        protected virtual void CreateFile(string relativePath, byte[] fileContents)
        {
            string fullPath = this.CombineWithinRoot(relativePath);

            var directoryPath = System.IO.Path.GetDirectoryName(fullPath);
            CreateDirectorySafe(directoryPath);

            File.WriteAllBytes(fullPath, fileContents);
        }

        /// <summary>
        /// Hook for subclasses that need the item metadata. By default it just writes the file.
        /// </summary>
        protected virtual void CreateProjectItem(ITemplateProjectItem item, string targetFilePath, byte[] fileContents)
        {
            this.CreateFile(targetFilePath, fileContents);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the cached archive is released; the parsed template holds no resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.zipArchive != null)
            {
                this.zipArchive.Dispose();
            }
        }

        public void Expand()
        {
            this.Expand(this.GetArguments());
        }

        /// <summary>
        /// Custom parameter names lose their '$' signs and are appended after the given arguments,
        /// so "$color$" becomes the argument "color".
        /// </summary>
        public virtual void Expand(IEnumerable<TemplateArgument> arguments)
        {
            var custom = this.VSTemplate.TemplateContent.CustomParameters ?? Enumerable.Empty<VSTemplateTemplateContentCustomParameter>();
            arguments = arguments.Concat(custom.Select(ConvertToArgument));
            this.ExpandCore(arguments);
        }

        /// <summary>
        /// Expands the template-level project items at the root of the target, with an empty source
        /// path and an empty target path.
        /// </summary>
        internal virtual void ExpandCore(IEnumerable<TemplateArgument> arguments)
        {
            var items = this.VSTemplate.TemplateContent.Items.OfType<VSTemplateTemplateContentProjectItem>();
            foreach (var item in items)
            {
                ExpandProjectItem(item, string.Empty, string.Empty, arguments);
            }
        }

        /// <summary>
        /// Source paths build up from Name, while target paths use TargetFolderName when it is set.
        /// The directory is created even when the folder has no items. Files are expanded before
        /// subfolders, recursively.
        /// </summary>
        internal void ExpandFolder(Folder folder, string relativePath, string targetRelativePath, IEnumerable<TemplateArgument> arguments)
        {
            var currentPath = Path.Combine(relativePath, folder.Name);
            var targetFolderPath = Path.Combine(targetRelativePath, folder.TargetFolderName ?? folder.Name);
            this.CreateDirectory(targetFolderPath);

            if (folder.Items != null)
            {
                var items = folder.Items.OfType<ProjectItem>();
                foreach (var item in items)
                {
                    ExpandProjectItem(item, currentPath, targetFolderPath, arguments);
                }

                var childrenFolders = folder.Items.OfType<Folder>();
                foreach (var childFolder in childrenFolders)
                {
                    this.ExpandFolder(childFolder, currentPath, targetFolderPath, arguments);
                }
            }
        }

        /// <summary>
        /// The source entry is item.Value under templatePath. The target is the expanded target
        /// name under targetPath, so a TargetFileName such as "$safeitemname$.cs" can rename the
        /// output.
        /// </summary>
        internal void ExpandProjectItem(ITemplateProjectItem item, string templatePath, string targetPath, IEnumerable<TemplateArgument> arguments)
        {
            string itemFilePath = Path.Combine(templatePath, item.Value);
            var targetFilePath = Path.Combine(targetPath, ExpandTargetFileName(item, arguments));

            var fileContents = this.GetFileContents(itemFilePath);

            if (item.ReplaceParameters)
            {
                fileContents = TemplateParser.Parse(fileContents, arguments);
            }

            this.CreateProjectItem(item, targetFilePath, fileContents);
        }

        /// <summary>
        /// Archive keys use forward slashes, so template backslashes are converted first. Single
        /// matches case-insensitively and throws when no entry matches, or when more than one does.
        /// </summary>
        internal byte[] GetFileContents(string filename)
        {
            filename = filename.Replace('\\', '/');
            var entry = this.Archive.Entries.Single(e => string.Equals(e.Key, filename, StringComparison.OrdinalIgnoreCase));

            using (var stream = entry.OpenEntryStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Uses TargetFileName when it is present and otherwise the source name, then substitutes
        /// arguments into it.
        /// </summary>
        private static string ExpandTargetFileName(ITemplateProjectItem item, IEnumerable<TemplateArgument> arguments)
        {
            var targetFileName = item.TargetFileName ?? item.Value;
            return TemplateParser.Parse(targetFileName, arguments);
        }

        /// <summary>
        /// Both paths get exactly one trailing separator before the prefix test, so a root "C:\out"
        /// does not accept "C:\outside\x". A relative path of "..\x" resolves above the root and
        /// throws.
        /// </summary>
        private string CombineWithinRoot(string relativePath)
        {
            string fullPath = Path.Combine(this.RootDirectoryPath, relativePath);

            // An empty root is dropped by Combine, which leaves fullPath relative, and GetFullPath
            // then resolves it against the current directory.
            string rootPath = string.IsNullOrEmpty(this.RootDirectoryPath)
                ? Directory.GetCurrentDirectory()
                : System.IO.Path.GetFullPath(this.RootDirectoryPath);
            rootPath = rootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;

            string resolvedPath = System.IO.Path.GetFullPath(fullPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            if (!resolvedPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The template path '" + relativePath + "' resolves outside of the target directory.");
            }

            return fullPath;
        }

        private static TemplateArgument ConvertToArgument(VSTemplateTemplateContentCustomParameter parameter)
        {
            var argumentName = parameter.Name.Replace("$", String.Empty);
            return new TemplateArgument(argumentName, parameter.Value);
        }

        /// <summary>
        /// Creating a directory that already exists is skipped.
        /// </summary>
        protected static void CreateDirectorySafe(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }
}
