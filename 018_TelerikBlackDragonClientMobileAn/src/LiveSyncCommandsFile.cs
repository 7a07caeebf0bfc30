/*
 * Builds the text of a live-sync command batch. Each Enqueue method picks a command template and
 * fills in its arguments, and commands are separated by newlines. GetFileContents turns the text
 * gathered so far into file contents. Nothing clears the batch, so an instance keeps adding to the
 * same text for as long as it is used.
 */
using System.Text;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    public class LiveSyncCommandsFile
    {
        public const string Name = "telerik.livesync.commands";
        private readonly StringBuilder commandsBatch;

        public LiveSyncCommandsFile()
        {
            this.commandsBatch = new StringBuilder();
        }

        public void EnqueueDeployProjectCommand(string liveSyncUrl)
        {
            this.EnqueueCommand(LiveSyncCommands.DeployProject, liveSyncUrl);
        }

        public void EnqueueRefreshCurrentViewCommand()
        {
            this.EnqueueCommand(LiveSyncCommands.RefreshCurrentView);
        }

        public void EnqueueReloadStartViewCommand()
        {
            this.EnqueueCommand(LiveSyncCommands.ReloadStartView);
        }

        public void EnqueueCreateDirectoryCommand(string relativePath)
        {
            this.EnqueueCommand(LiveSyncCommands.CreateDirectory, relativePath);
        }

        public void EnqueueDeleteCommand(string relativePath, bool isDirectory)
        {
            // isDirectory chooses between the directory and file forms of the command. Both forms
            // take one quoted path.
            var command = isDirectory ? LiveSyncCommands.DeleteDirectory : LiveSyncCommands.DeleteFile;
            this.EnqueueCommand(command, relativePath);
        }

        public void EnqueueRenameCommand(string relativeOldPath, string relativeNewPath, bool isDirectory)
        {
            var command = isDirectory ? LiveSyncCommands.RenameDirectory : LiveSyncCommands.RenameFile;
            this.EnqueueCommand(command, relativeOldPath, relativeNewPath);
        }

        public void EnqueueCopyFileCommand(string relativeOldPath, string relativeNewPath)
        {
            this.EnqueueCommand(LiveSyncCommands.CopyFile, relativeOldPath, relativeNewPath);
        }

        public void EnqueueSyncFilesCommand()
        {
            this.EnqueueCommand(LiveSyncCommands.SyncFiles);
        }

        /// <summary>
        /// This can be called more than once. Each call returns everything enqueued up to that
        /// point, including commands that earlier calls already returned.
        /// </summary>
        public IFileContents GetFileContents()
        {
            return FileContents.FromString(this.commandsBatch.ToString());
        }

        /// <summary>
        /// A newline goes before every command except the first, so the text never ends with a
        /// newline. For example, deploying "u" and then syncing gives "DeployProject u", a newline,
        /// and "SyncFiles". The arguments fill the template's {0} and {1}, and braces inside an
        /// argument are not treated as format items.
        /// </summary>
        private void EnqueueCommand(string command, params string[] args)
        {
            if (this.commandsBatch.Length > 0)
            {
                this.commandsBatch.AppendLine();
            }

            this.commandsBatch.AppendFormat(command, args);
        }

        /// <summary>
        /// Templates for the commands. Path arguments are wrapped in double quotes, while the
        /// DeployProject URL is inserted without quotes.
        /// </summary>
        private class LiveSyncCommands
        {
            public const string DeployProject = "DeployProject {0}";
            public const string ReloadStartView = "ReloadStartView";
            public const string RefreshCurrentView = "RefreshCurrentView";
            
            public const string CreateDirectory = "CreateDirectory \"{0}\"";
            public const string DeleteDirectory = "DeleteDirectory \"{0}\"";
            public const string RenameDirectory = "RenameDirectory \"{0}\" \"{1}\"";
            public const string CopyFile = "CopyFile \"{0}\" \"{1}\""; 
            public const string DeleteFile = "DeleteFile \"{0}\"";
            public const string RenameFile = "RenameFile \"{0}\" \"{1}\"";
            public const string SyncFiles = "SyncFiles";
        }
    }
}
