using Telerik.BlackDragon.Client;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    /// <summary>
    /// Maps a file difference to which sides exist: RemoteVersioOnly means no local copy,
    /// LocalVersionOnly means no server copy, any other type has both.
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
            get { return this.fileDifference.DifferenceType != DifferenceType.LocalVersionOnly; }
        }

        public bool HasLocalVersion
        {
            get { return this.fileDifference.DifferenceType != DifferenceType.RemoteVersioOnly; }
        }

        public bool IsModified
        {
            get { return this.fileDifference.DifferenceType == DifferenceType.Modified; }
        }
    }
}
