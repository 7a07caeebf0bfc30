namespace Telerik.BlackDragon.Common.IO
{
    using System;
    using System.IO;

    /// <summary>
    /// An immutable reference to a file or a directory by its path, which may be relative (to a solution or a storage
    /// root) or absolute. Both slash kinds are read as separators, and a trailing separator is dropped. Two references
    /// are equal when their paths are, ignoring case.
    /// </summary>
    public class FileSystemReference : IEquatable<FileSystemReference>
    {
        private static readonly char Separator = System.IO.Path.DirectorySeparatorChar;

        public FileSystemReference(string path, FileSystemReferenceKind kind)
        {
            this.Path = Normalize(path);
            this.Kind = kind;
        }

        public string Path { get; private set; }

        public FileSystemReferenceKind Kind { get; private set; }

        public bool IsDirectory
        {
            get { return this.Kind == FileSystemReferenceKind.Directory; }
        }

        public bool IsVirtual
        {
            get { return this.Kind == FileSystemReferenceKind.VirtualFile; }
        }

        public string FileName
        {
            get { return System.IO.Path.GetFileName(this.Path); }
        }

        /// <summary>
        /// The name shown for the item: its file or directory name, or the whole path for a root.
        /// </summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(this.FileName) ? this.Path : this.FileName; }
        }

        public string FileNameWithoutExtension
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(this.Path); }
        }

        /// <summary>
        /// The extension with its dot, such as ".js"; empty for a directory or a name without one.
        /// </summary>
        public string Extension
        {
            get { return this.IsDirectory ? string.Empty : System.IO.Path.GetExtension(this.Path); }
        }

        /// <summary>
        /// The path of the directory that holds the item; empty for an item at the top.
        /// </summary>
        public string ParentDirectory
        {
            get
            {
                var index = this.Path.LastIndexOf(Separator);
                return index < 0 ? string.Empty : this.Path.Substring(0, index == 0 ? 1 : index);
            }
        }

        public static FileSystemReference Create(string path)
        {
            return new FileSystemReference(path, FileSystemReferenceKind.File);
        }

        public static FileSystemReference CreateDirectory(string path)
        {
            return new FileSystemReference(path, FileSystemReferenceKind.Directory);
        }

        /// <summary>
        /// A directory reference when the path ends with a separator or names an existing directory, otherwise a file
        /// reference.
        /// </summary>
        public static FileSystemReference FromPath(string path)
        {
            var isDirectory = !string.IsNullOrEmpty(path)
                && (path[path.Length - 1] == '\\' || path[path.Length - 1] == '/' || Directory.Exists(path));
            return new FileSystemReference(path, isDirectory ? FileSystemReferenceKind.Directory : FileSystemReferenceKind.File);
        }

        public string GetFileExtension()
        {
            return this.Extension;
        }

        public FileSystemReference GetParentDirectory()
        {
            return CreateDirectory(this.ParentDirectory);
        }

        public bool FileNameEquals(string fileName)
        {
            return string.Equals(this.FileName, fileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The same kind of reference to another path.
        /// </summary>
        public FileSystemReference CreateOfSameType(string path)
        {
            return new FileSystemReference(path, this.Kind);
        }

        /// <summary>
        /// The extension is given with or without its dot.
        /// </summary>
        public FileSystemReference ChangeFileExtension(string extension)
        {
            return this.CreateOfSameType(System.IO.Path.ChangeExtension(this.Path, extension));
        }

        public FileSystemReference RemoveFileExtension()
        {
            return this.CreateOfSameType(System.IO.Path.ChangeExtension(this.Path, null));
        }

        /// <summary>
        /// A directory under this one.
        /// </summary>
        public FileSystemReference CreateCombinedPath(string relativePath)
        {
            return CreateDirectory(this.Combine(relativePath));
        }

        /// <summary>
        /// The given reference placed under this directory, keeping its kind.
        /// </summary>
        public FileSystemReference CreateCombinedPath(FileSystemReference relativeReference)
        {
            return relativeReference.CreateOfSameType(this.Combine(relativeReference.Path));
        }

        /// <summary>
        /// A file under this directory.
        /// </summary>
        public FileSystemReference CreateCombinedFilePath(string relativePath)
        {
            return Create(this.Combine(relativePath));
        }

        /// <summary>
        /// True when the other item is this one or lies below it.
        /// </summary>
        public bool IsAncestorOrSelf(FileSystemReference other)
        {
            return this == other || this.IsAncestorOf(other);
        }

        /// <summary>
        /// True when the other item lies below this directory, at any depth; an empty path is above every other path.
        /// </summary>
        public bool IsAncestorOf(FileSystemReference other)
        {
            if (other == null || other.Path.Length <= this.Path.Length)
            {
                return false;
            }

            return this.Path.Length == 0
                || (other.Path.StartsWith(this.Path, StringComparison.OrdinalIgnoreCase)
                    && (other.Path[this.Path.Length] == Separator || this.Path[this.Path.Length - 1] == Separator));
        }

        /// <summary>
        /// This path relative to the given root, such as "www\index.html" under "App"; the whole path when the root is
        /// not above it.
        /// </summary>
        public string CreateRelativePath(FileSystemReference root)
        {
            if (!root.IsAncestorOf(this))
            {
                return string.Equals(root.Path, this.Path, StringComparison.OrdinalIgnoreCase) ? string.Empty : this.Path;
            }

            return this.Path.Substring(root.Path.Length).TrimStart(Separator);
        }

        /// <summary>
        /// Two references are equal when their paths are, ignoring case, as Equals tells.
        /// </summary>
        public static bool operator ==(FileSystemReference left, FileSystemReference right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(FileSystemReference left, FileSystemReference right)
        {
            return !(left == right);
        }

        public bool Equals(FileSystemReference other)
        {
            return !ReferenceEquals(other, null) && string.Equals(this.Path, other.Path, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as FileSystemReference);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Path);
        }

        public override string ToString()
        {
            return this.Path;
        }

        private static string Normalize(string path)
        {
            path = (path ?? string.Empty).Replace('\\', Separator).Replace('/', Separator);
            return path.Length > 1 && !path.EndsWith(":" + Separator) ? path.TrimEnd(Separator) : path;
        }

        private string Combine(string relativePath)
        {
            return this.Path.Length == 0 ? relativePath : System.IO.Path.Combine(this.Path, Normalize(relativePath).TrimStart(Separator));
        }
    }
}
