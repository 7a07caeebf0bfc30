/*
 * Wraps one ContactAddress for editing. Each property reads and writes the wrapped object directly
 * and raises a change notification only when the new value differs. A parent
 * ContactAddressesViewModel owns the list, and this class calls back into it to select itself, to
 * delete itself, or to refresh the list when its details panel closes. Apart from the two
 * references, IsAddressDetailsVisible is the only state held here, and Show and Hide toggle it.
 */
namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    using System;
    using System.Windows.Input;
    using Sensors.ContactsObjects;
    using Telerik.BlackDragon.Client.Simulator.Sensors;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    public class ContactAddressViewModel : ViewModelBase
    {
        /// <summary>
        /// The model object being edited; setters change it in place, so edits reach every holder
        /// of this same instance with no separate save step.
        /// </summary>
        private readonly ContactAddress address;
        /// <summary>
        /// Used only for callbacks: selection, deletion and refresh all go through it.
        /// </summary>
        private readonly ContactAddressesViewModel parentViewModel;
        /// <summary>
        /// Starts false, so a new view model shows no details until Show runs.
        /// </summary>
        private bool isAddressDetailsVisible;

        public ContactAddress ContactAddress
        {
            get
            {
                return this.address;
            }
        }

        public ICommand HideAddressDetailsCommand { get; private set; }

        public ICommand EditAddressCommand { get; private set; }

        public ICommand DeleteAddressCommand { get; private set; }

        public string Type
        {
            get
            {
                return this.address.Type;
            }

            set
            {
                // The equality check stops a redundant PropertyChanged when a binding writes back
                // the same value; string != compares contents, so setting "Main St" over "Main St"
                // raises nothing, and every setter below follows this pattern.
                if (this.address.Type != value)
                {
                    this.address.Type = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }

        public string Formatted
        {
            get
            {
                return this.address.Formatted;
            }

            set
            {
                if (this.address.Formatted != value)
                {
                    this.address.Formatted = value;
                    this.RaisePropertyChanged("Formatted");
                }
            }
        }

        public string StreetAddress
        {
            get
            {
                return this.address.StreetAddress;
            }

            set
            {
                if (this.address.StreetAddress != value)
                {
                    this.address.StreetAddress = value;
                    this.RaisePropertyChanged("StreetAddress");
                }
            }
        }

        public string Locality
        {
            get
            {
                return this.address.Locality;
            }

            set
            {
                if (this.address.Locality != value)
                {
                    this.address.Locality = value;
                    this.RaisePropertyChanged("Locality");
                }
            }
        }

        public string Region
        {
            get
            {
                return this.address.Region;
            }

            set
            {
                if (this.address.Region != value)
                {
                    this.address.Region = value;
                    this.RaisePropertyChanged("Region");
                }
            }
        }

        public string PostalCode
        {
            get
            {
                return this.address.PostalCode;
            }

            set
            {
                if (this.address.PostalCode != value)
                {
                    this.address.PostalCode = value;
                    this.RaisePropertyChanged("PostalCode");
                }
            }
        }

        public string Country
        {
            get
            {
                return this.address.Country;
            }

            set
            {
                if (this.address.Country != value)
                {
                    this.address.Country = value;
                    this.RaisePropertyChanged("Country");
                }
            }
        }

        public bool Preferred
        {
            get
            {
                return this.address.Preferred;
            }

            set
            {
                // Same compare-then-notify rule as the string properties, applied to the boolean
                // flag.
                if (this.address.Preferred != value)
                {
                    this.address.Preferred = value;
                    this.RaisePropertyChanged("Preferred");
                }
            }
        }

        public bool IsAddressDetailsVisible
        {
            get
            {
                return this.isAddressDetailsVisible;
            }

            set
            {
                if (this.isAddressDetailsVisible != value)
                {
                    this.isAddressDetailsVisible = value;
                    this.RaisePropertyChanged("IsAddressDetailsVisible");
                }
            }
        }

        /// <summary>
        /// Stores both references and builds the three commands; neither argument is checked, so a
        /// null parent surfaces only as a NullReferenceException when a command runs.
        /// </summary>
        public ContactAddressViewModel(ContactAddressesViewModel parentViewModel, ContactAddress address)
        {
            this.parentViewModel = parentViewModel;

            this.address = address;

            this.HideAddressDetailsCommand = new DelegateCommand(this.Hide);
            this.EditAddressCommand = new DelegateCommand(this.EditAddress);
            this.DeleteAddressCommand = new DelegateCommand(this.DeleteAddress);
        }

        /// <summary>
        /// Public so that callers outside this class, as well as EditAddress, can open the details;
        /// it does not change selection.
        /// </summary>
        public void Show()
        {
            this.IsAddressDetailsVisible = true;
        }

        /// <summary>
        /// Closes the details and then asks the parent to refresh, so the list can pick up edits
        /// made while the details were open.
        /// </summary>
        private void Hide()
        {
            this.IsAddressDetailsVisible = false;

            this.parentViewModel.Refresh();
        }

        private void EditAddress()
        {
            // Selecting first makes this address the parent's current item before its details
            // open.
            this.parentViewModel.SelectedItem = this;
            this.Show();
        }

        private void DeleteAddress()
        {
            // SelectedItem must be set before DeleteField, because that call carries no reference
            // to this address itself.
            this.parentViewModel.SelectedItem = this;
            this.parentViewModel.DeleteField();
        }
    }
}
