/*
 * An immutable pair returned when the local clone dialog closes. It holds the dialog's nullable
 * result and the file path the view model held at that moment.
 */
namespace Telerik.BlackDragon.Client.CloudProjects
{
    public class CloudAppCloneLocalResult
    {
        private readonly bool? dialogResult;
        private readonly string filePath;

        public CloudAppCloneLocalResult(bool? dialogResult, string filePath)
        {
            this.dialogResult = dialogResult;
            // The path can differ from the one passed into the dialog if it was edited there.
            this.filePath = filePath;
        }

        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }
        }

        public string FilePath
        {
            get
            {
                return this.filePath;
            }
        }
    }
}
