using Telerik.BlackDragon.Client;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    /// <summary>
    /// Maps a file difference to which sides exist: Added means no local copy, Removed means no
    /// server copy, any other type has both.
    /// </summary>
    public class FileDifferenceViewModel : ViewModelBase
    {
        private readonly FileDifference fileDifference;

        public FileDifferenceViewModel(FileDifference fileDifference)
        {
            this.fileDifference = fileDifference;
        }

        public FileDifference FileDifference
        {
            get
            {
                return this.fileDifference;
            }
        }

        public bool HasRemoteVersion
        {
            get { return this.fileDifference.DifferenceType != DifferenceType.Removed; }
        }

        public bool HasLocalVersion
        {
            get { return this.fileDifference.DifferenceType != DifferenceType.Added; }
        }

        public bool IsModified
        {
            get { return this.fileDifference.DifferenceType == DifferenceType.Modified; }
        }
    }
}
