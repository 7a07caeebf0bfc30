/*
 * Holds the subject fields for a new certificate identity (name, email and country), validates
 * them through data annotations, and turns them into a map keyed by X.509 attribute OIDs. Once MEF
 * has set the authentication service, OnImportsSatisfied fills name and email from the signed-in
 * user and validates the country. GetDistinguishedNameValues is then read to build the subject
 * from whatever the fields hold.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Org.BouncyCastle.Asn1.X509;
using System.Security;

namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class DistinguishedNameViewModel : ViewModelBase, IPartImportsSatisfiedNotification
    {
        string name;
        string email;
        Country country;

        [Import]
        internal IAuthenticationService AuthenticationService { get; set; }

        [Display(Name = "Name")]
        [Required]
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                string sanitizedValue = value;
                if (!string.IsNullOrEmpty(sanitizedValue)) 
                {
                    sanitizedValue = sanitizedValue.Trim();
                }

                if (this.name != sanitizedValue) 
                {
                    this.name = value;
                    this.ValidateAndRaisePropertyChanged(() => this.Name, value);
                }
            }
        }

        [Display(Name = "Email Address")]
        [Required]
        [DataType(DataType.EmailAddress)]
        public string Email
        {
            get
            {
                return this.email;
            }

            set
            {
                if (this.email != value) 
                {
                    this.email = value;
                    this.ValidateAndRaisePropertyChanged(() => this.Email, value);
                }
            }
        }

        [Required]
        [Display(Name = "Country")]
        public Country Country
        {
            get
            {
                return this.country;
            }

            set
            {
                if (this.country != value) 
                {
                    this.country = value;
                    this.ValidateAndRaisePropertyChanged(() => this.Country, value);
                }
            }
        }

        public void OnImportsSatisfied()
        {
            // Assigning through the properties, not the fields, runs validation and change
            // notification for the prefilled values.
            this.Name = this.AuthenticationService.User.UserName;
            this.Email = this.AuthenticationService.User.Email;
            // Country starts null and its setter validates only on a change, so without this
            // explicit check the Required rule would not report the missing country until the user
            // picked one.
            base.ValidateProperty(() => this.Country, this.Country);
        }

        /// <summary>
        /// Name and email are always added, even when null, while country is added only when one is
        /// chosen, so the map holds two or three entries. For example, Name "Ann" with no country
        /// gives entries for the CN and EmailAddress OIDs only.
        /// </summary>
        internal Dictionary<string, string> GetDistinguishedNameValues() 
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                { X509Name.CN.Id, this.Name },
                { X509Name.EmailAddress.Id, this.Email }
            }; 

            if (this.Country != null) 
            {
                // The country's Code, not the Country object, becomes the value of the C
                // attribute.
                dictionary.Add(X509Name.C.Id, this.Country.Code);
            }

            return dictionary;
        }
    }
}
