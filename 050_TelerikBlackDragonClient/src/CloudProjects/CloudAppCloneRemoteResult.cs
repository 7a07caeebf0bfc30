/*
 * The immutable outcome of the remote clone dialog: the nullable dialog result and the chosen
 * application, which may be null.
 */
namespace Telerik.BlackDragon.Client.CloudProjects
{
    using Telerik.BlackDragon.Common.Data;

    public class CloudAppCloneRemoteResult
    {
        private readonly bool? dialogResult;
        private readonly TapApplication applicationData;

        public CloudAppCloneRemoteResult(bool? dialogResult, TapApplication applicationData)
        {
            this.dialogResult = dialogResult;
            this.applicationData = applicationData;
        }

        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }
        }

        public TapApplication ApplicationData
        {
            get
            {
                return this.applicationData;
            }
        }

        public bool HasApplication
        {
            get
            {
                // This tests only the application, so a true value does not by itself show that
                // the dialog was accepted.
                return this.applicationData != null;
            }
        }
    }
}
