using System;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Properties;

namespace Telerik.BlackDragon.Client.Services {
    /// <summary>
    /// Credential store settings.
    /// </summary>
    public class CredentialStoreSettings {
        /// <summary>
        /// Gets the target of the credential in the Windows Credential Store.
        /// </summary>
        public string CredentialStoreTarget { get; private set; }

        /// <summary>
        /// Gets or sets the header that will be displayed in the credentials dialog.
        /// </summary>
        public string LoginDialogHeader { get; set; }

        /// <summary>
        /// Gets or sets the message that will be displayed in the credentials dialog.
        /// </summary>
        public string LoginDialogMessage { get; set; }

        /// <summary>
        /// Gets or sets a value determining whether saving the password is allowed. If it is false, the 'Save password' check box will not be shown.
        /// </summary>
        public bool AllowSavingPasswords { get; set; }

        /// <summary>
        /// Gets or sets a value determining whether the dialog with a question whether the use wants to use already saved credentials will be shown. 
        /// </summary>
        public bool PromptForSavedPasswods { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CredentialStoreSettings"/> class.
        /// </summary>
        /// <param name="credentialStoreTarget">The target of the credential in the Windows Credential Store.</param>
        public CredentialStoreSettings(string credentialStoreTarget) {
            this.CredentialStoreTarget = credentialStoreTarget;
        }

        /// <summary>
        /// Creates the default settings.
        /// </summary>
        /// <param name="remoteUrl">The remote URL.</param>
        /// <returns>The default settings.</returns>
        public static CredentialStoreSettings CreateDefaultSettings(string remoteUrl) {
            // Throws for relative or malformed URLs; only the host is used below, so port, scheme
            // and path never affect the target.
            var uri = new Uri(remoteUrl, UriKind.Absolute);

            // One credential target per host, so two URLs on the same host share stored
            // credentials.
            string credentialStoreTarget = string.Format(Resources.CredentialStoreTargetFormat, uri.Host);
            string loginDialogHeader = string.Format(Resources.LoginDialogHeaderFormat, uri.Host);
            string loginDialogMessage = string.Format(Resources.LoginDialogMessageFormat, uri.Host);

            // PromptForSavedPasswods is left false, so the default settings do not ask before
            // using saved credentials.
            return new CredentialStoreSettings(credentialStoreTarget) {
                LoginDialogHeader = loginDialogHeader,
                LoginDialogMessage = loginDialogMessage,
                AllowSavingPasswords = true
            };
        }
    }
}
