/*
 * A bindable identity-provider entry with a name, display name, login URL and image URL. Each
 * setter stores the value and raises PropertyChanged only when the new value differs. The static
 * factories copy name, display name and login URL from IdentityProviderData. They ask the image
 * resolver for the image URL, keyed by the provider's name.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Models;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels
{
    public class IdentityProviderViewModel : BusyViewModel
    {
        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // Strings compare by value, so assigning an equal string raises no notification.
                if (this.name != value)
                {
                    this.name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        private string displayName;
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                if (this.displayName != value)
                {
                    this.displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        private string loginUrl;
        public string LoginUrl
        {
            get
            {
                return this.loginUrl;
            }
            set
            {
                if (this.loginUrl != value)
                {
                    this.loginUrl = value;
                    RaisePropertyChanged("LoginUrl");
                }
            }
        }

        private string imageUrl;
        public string ImageUrl
        {
            get
            {
                return this.imageUrl;
            }
            set
            {
                if (this.imageUrl != value)
                {
                    this.imageUrl = value;
                    RaisePropertyChanged("ImageUrl");
                }
            }
        }

        public static IEnumerable<IdentityProviderViewModel> CreateForm(
            IEnumerable<IdentityProviderData> identityProviders,
            IIdentityProviderImageResolver resolver)
        {
            // Select is deferred, so each enumeration of the result calls the resolver again and
            // builds new view model instances. Materialize the result once if instance identity
            // matters.
            return identityProviders.Select(p => CreateForm(p, resolver));
        }

        public static IdentityProviderViewModel CreateForm(
            IdentityProviderData identityProvider,
            IIdentityProviderImageResolver resolver)
        {
            return new IdentityProviderViewModel
            {
                Name = identityProvider.Name,
                DisplayName = identityProvider.DisplayName,
                LoginUrl = identityProvider.LoginUrl,
                ImageUrl = resolver.GetImageUrl(identityProvider.Name)
            };
        }
    }
}
