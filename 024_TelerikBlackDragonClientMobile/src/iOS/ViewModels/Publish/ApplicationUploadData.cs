/*
 * Holds what an application upload needs: the target Application, the account username and its
 * password kept as a SecureString.
 */
using System.Security;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish
{
    public class ApplicationUploadData
    {
        public Common.Data.ITMSTransporterService.Application Application
        {
            get;
            set;
        }

        public string Username
        {
            get;
            set;
        }

        public SecureString Password
        {
            get;
            set;
        }
    }
}
