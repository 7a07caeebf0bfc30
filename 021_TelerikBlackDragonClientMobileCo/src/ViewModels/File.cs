using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    /// <summary>
    /// A file by name with the contents to write, for adding new files to the project.
    /// </summary>
    public class File : IFileSystemEntry
    {
        private File(string name, IFileContents contents)
        {
            this.Name = name;
            this.Contents = contents;
        }

        public string Name { get; private set; }

        public string FullPath
        {
            get { return this.Name; }
        }

        public IFileContents Contents { get; private set; }

        public static File Create(string name, IFileContents contents)
        {
            return new File(name, contents);
        }

        public bool IsDirectory()
        {
            return false;
        }
    }
}
