// Stand-in for MadBee's FileSystem: file operations on the device through its shell.
using System;
using System.Linq;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    /// <summary>
    /// Permissions written as ls shows them, e.g. "drwxrwxrwx" or "-rw-r--r--".
    /// </summary>
    public class FilePermissions
    {
        public FilePermissions(string permissions)
        {
            if (permissions == null || permissions.Length != 10)
            {
                throw new ArgumentException("Permissions are written as ten characters, e.g. drwxrwxrwx.", "permissions");
            }

            int mode = 0;
            for (int i = 1; i < 10; i++)
            {
                mode = (mode << 1) | (permissions[i] == '-' ? 0 : 1);
            }

            this.Mode = mode;
        }

        public int Mode { get; private set; }

        /// <summary>
        /// The form chmod takes, e.g. "777".
        /// </summary>
        public string ToChmod()
        {
            return Convert.ToString(this.Mode, 8).PadLeft(3, '0');
        }
    }

    public class FileSystem
    {
        private readonly Device device;

        public FileSystem(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// ls -d prints the path itself when it is there, and an error otherwise.
        /// </summary>
        public bool Exists(string path)
        {
            return this.device.ShellLines(string.Format("ls -d {0}", Quote(path))).Any(line => line.Trim() == path.TrimEnd('/') || line.Trim() == path);
        }

        public void MakeDirectory(string path)
        {
            this.Run("mkdir {0}", path);
        }

        public void Delete(string path)
        {
            this.Run("rm -r {0}", path);
        }

        public void Move(string source, string destination)
        {
            this.Run("mv {0} {1}", source, destination);
        }

        public void Copy(string source, string destination)
        {
            this.Run("cat {0} > {1}", source, destination);
        }

        public void Chmod(string path, FilePermissions permissions)
        {
            this.device.ShellLines(string.Format("chmod {0} {1}", permissions.ToChmod(), Quote(path)));
        }

        internal static string Quote(string text)
        {
            return "'" + text.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// The shell tools print nothing on success, so any output is the reason of a failure.
        /// </summary>
        private void Run(string format, params string[] paths)
        {
            var command = string.Format(format, paths.Select(Quote).ToArray<object>());
            var output = string.Join(Environment.NewLine, this.device.ShellLines(command).Where(line => line.Trim().Length > 0));
            if (output.Length > 0)
            {
                throw new System.IO.IOException(output);
            }
        }
    }
}
