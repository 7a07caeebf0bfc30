/*
 * Keeps the signed-in user's profile and account details for display, driven by the imported
 * authentication service. On composition it subscribes to the login, logout and account-change
 * events, and if a user is already authenticated it fills the profile at once. Login fills the
 * name and avatar URI and, when the user has a tenant, the account fields. An account change
 * reloads only the account fields, using the service's current tenant. Logout sets IsLoggedIn to
 * false and resets the user and expiration fields. The avatar URI is built from the MD5 hex digest
 * of the user's email.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Security.Cryptography;
    using System.Text;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Extensions;
    using Telerik.BlackDragon.Common.Data;

    [Export]
    public class UserAccountViewModel : NotificationObject, IPartImportsSatisfiedNotification
    {
        private bool isLoggedIn;
        private string currentUserName;
        private Uri gravatarUri;
        /// <summary>
        /// Backing field for ExpirationSoft.
        /// </summary>
        private DateTime? expireDate;
        private bool isSoftExpired;
        private string edition;
        private string expirationMessage;
        private Uri accountUri;
        private string accountName;

        public Uri AccountUri
        {
            get
            {
                return this.accountUri;
            }

            set
            {
                if (this.accountUri != value)
                {
                    this.accountUri = value;
                    this.RaisePropertyChanged("AccountUri");
                }
            }
        }

        public string ExpirationMessage
        {
            get
            {
                return this.expirationMessage;
            }

            set
            {
                if (this.expirationMessage != value)
                {
                    this.expirationMessage = value;
                    this.RaisePropertyChanged("ExpirationMessage");
                }
            }
        }

        public string Edition
        {
            get
            {
                return this.edition;
            }

            set
            {
                if (this.edition != value)
                {
                    this.edition = value;
                    this.RaisePropertyChanged("Edition");
                }
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                return this.isLoggedIn;
            }

            private set
            {
                if (this.isLoggedIn != value)
                {
                    this.isLoggedIn = value;
                    this.RaisePropertyChanged("IsLoggedIn");
                }
            }
        }

        public string CurrentUserName
        {
            get
            {
                return this.currentUserName;
            }

            private set
            {
                if (this.currentUserName != value)
                {
                    this.currentUserName = value;
                    this.RaisePropertyChanged("CurrentUserName");
                }
            }
        }

        public Uri GravatarUri
        {
            get
            {
                return this.gravatarUri;
            }

            private set
            {
                if (this.gravatarUri != value)
                {
                    this.gravatarUri = value;
                    this.RaisePropertyChanged("GravatarUri");
                }
            }
        }

        public string AccountName
        {
            get
            {
                return this.accountName;
            }

            set
            {
                if (this.accountName != value)
                {
                    this.accountName = value;
                    this.RaisePropertyChanged("AccountName");
                }
            }
        }

        /// <summary>
        /// The tenant's soft expiration converted to local time. It is null before any tenant has
        /// been loaded and after logout.
        /// </summary>
        public DateTime? ExpirationSoft
        {
            get
            {
                return this.expireDate;
            }

            set
            {
                if (this.expireDate != value)
                {
                    this.expireDate = value;
                    this.RaisePropertyChanged("ExpirationSoft");
                }
            }
        }

        public bool IsSoftExpired
        {
            get
            {
                return this.isSoftExpired;
            }

            set
            {
                if (this.isSoftExpired != value)
                {
                    this.isSoftExpired = value;
                    this.RaisePropertyChanged("IsSoftExpired");
                }
            }
        }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// The direct IsUserAuthenticated check fills the profile when a user is already
        /// authenticated at composition time, instead of waiting for a LoggedIn event.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.AuthenticationService.LoggedIn += this.OnUserLoggedIn;
            this.AuthenticationService.LoggedOut += this.OnUserLoggedOut;
            this.AuthenticationService.AccountChanged += OnAccountChanged;

            this.IsLoggedIn = this.AuthenticationService.IsUserAuthenticated();

            if (this.IsLoggedIn)
            {
                this.InitializeProfileInformation();
            }
        }

        /// <summary>
        /// Reloads the account fields from the service's current tenant. The user name and avatar
        /// are left as they are.
        /// </summary>
        private void OnAccountChanged(object sender, EventArgs e)
        {
            var account = this.AuthenticationService.GetTenant();
            this.LoadUserInformation(account);
        }

        private void OnUserLoggedIn(object sender, EventArgs e)
        {
            this.IsLoggedIn = true;
            this.InitializeProfileInformation();
        }

        private void InitializeProfileInformation()
        {
            var user = this.AuthenticationService.User;

            // Falls back to Email when UserName is null, empty or only whitespace. For example, a
            // UserName of two spaces shows the email instead.
            this.CurrentUserName = String.IsNullOrWhiteSpace(user.UserName) ? user.Email : user.UserName;
            // The email is hashed exactly as given, with no trimming or case change. A null email
            // makes Encoding.UTF8.GetBytes throw ArgumentNullException.
            this.GravatarUri = GetGravatarUri(user.Email);

            // A user may have no tenant. In that case the account fields keep whatever values they
            // already held.
            if (user.Tenant != null)
            {
                this.LoadUserInformation(user.Tenant);
            }
        }

        private void LoadUserInformation(Tenant tenant)
        {
            this.AccountName = tenant.Name;
            this.ExpirationSoft = tenant.ExpirationUtcSoft.ToLocalTime();
            this.Edition = tenant.EditionType;
            // new Uri throws if GetAccountUri returns null or a string that is not an absolute
            // URI.
            this.AccountUri = new Uri(tenant.GetAccountUri());
            this.IsSoftExpired = tenant.IsSoftExpired();
            bool shouldShowExpirationNotification = tenant.ShouldShowExpirationNotification();
            // When no notification should be shown, the message is an empty string here, while
            // logout sets it to null.
            this.ExpirationMessage = shouldShowExpirationNotification
                                         ? SubscriptionNotificationsHelper.GetExpirationMessageForClickAction(tenant)
                                         : string.Empty;
        }

        /// <summary>
        /// Resets the user and expiration fields. AccountName and AccountUri are not touched here.
        /// </summary>
        private void ClearProfileInformation()
        {
            this.CurrentUserName = null;
            this.GravatarUri = null;
            this.ExpirationSoft = null;
            this.ExpirationMessage = null;
            this.IsSoftExpired = false;
            this.Edition = null;
        }

        /// <summary>
        /// The MD5 digest is 16 bytes. Each byte is written as two lowercase hex digits (0x0A
        /// becomes "0a"), which gives the 32-character path segment. The size and default query
        /// parameters are fixed.
        /// </summary>
        private static Uri GetGravatarUri(string email)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hashValue = md5.ComputeHash(Encoding.UTF8.GetBytes(email));

                var sBuilder = new StringBuilder();
                foreach (byte b in hashValue)
                {
                    sBuilder.Append(b.ToString("x2"));
                }

                return new Uri(string.Format("http://www.gravatar.com/avatar/{0}?s=50&d=mm", sBuilder));
            }
        }

        /// <summary>
        /// Sets IsLoggedIn to false before the profile fields are cleared.
        /// </summary>
        private void OnUserLoggedOut(object sender, EventArgs e)
        {
            this.IsLoggedIn = false;
            this.ClearProfileInformation();
        }
    }
}
