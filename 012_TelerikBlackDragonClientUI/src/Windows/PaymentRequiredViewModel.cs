/*
 * Holds the message and account link for a payment-required window. The constructor sets the
 * upgrade message and derives AccountUri from the signed-in user's tenant. It also subscribes to
 * LoggedIn, so a later sign-in fills in the link too.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Extensions;
using Telerik.BlackDragon.Common;


namespace Telerik.BlackDragon.Client.UI.Windows
{
    /// <summary>
    /// NonShared makes MEF build a new instance, with its own LoggedIn subscription, for each
    /// import.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentRequiredViewModel : Client.NotificationObject
    {
        private readonly IAuthenticationService authenticationService;
        private Uri accountUri;
        private string message;

        #region  Properties

        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                if (this.message != value)
                {
                    this.message = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }

        public Uri AccountUri
        {
            get
            {
                return this.accountUri;
            }
            set
            {
                // Uri's != compares values, so setting an equal address raises no PropertyChanged.
                if (this.accountUri != value)
                {
                    this.accountUri = value;
                    this.RaisePropertyChanged("AccountUri");
                }
            }
        }

        #endregion

        #region  Other members

        [ImportingConstructor]
        public PaymentRequiredViewModel(IAuthenticationService authenticationService)
        {
            this.Message = Strings.UpgradeSubscriptionMessage;

            this.authenticationService = authenticationService;
            this.authenticationService.LoggedIn += this.OnUserLoggedIn;

            var user = this.authenticationService.User;

            if (user != null)
            {
                this.InitializeAccountUri(user.Tenant);
            }
        }

        private void OnUserLoggedIn(object sender, EventArgs e)
        {
            this.InitializeAccountUri(this.authenticationService.User.Tenant);
        }

        private void InitializeAccountUri(Common.Data.Tenant tenant)
        {
            // A null tenant leaves AccountUri as it was. GetAccountUri must return an absolute
            // address, or the Uri constructor throws.
            if (tenant != null)
            {
                this.AccountUri = new Uri(tenant.GetAccountUri());
            }
        }

        #endregion
    }
}
