/*
 * Wraps a ContactName so a data-bound view can edit its parts and be told of each change. Each
 * setter writes straight through to the wrapped name and raises PropertyChanged only when the new
 * value differs, so reassigning an equal string raises nothing. Show opens the name details panel.
 * The hide command first asks the parent contact view model to refresh its full name, then closes
 * the panel.
 */
using System.ComponentModel;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    public class ContactNameViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped name is the only storage for the name parts; this class keeps no copy, so
        /// edits reach the contact object directly.
        /// </summary>
        private readonly ContactName name;
        private readonly ContactViewModel parentViewModel;
        private bool isNameDetailsVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand HideNameDetailsCommand { get; private set; }

        public string GivenName
        {
            get { return this.name.GivenName; }
            set
            {
                // String inequality compares by value, so an equal string sent back by a binding
                // raises no notification.
                if (this.name.GivenName != value)
                {
                    this.name.GivenName = value;
                    this.OnPropertyChanged("GivenName");
                }
            }
        }

        public string FamilyName
        {
            get { return this.name.FamilyName; }
            set
            {
                if (this.name.FamilyName != value)
                {
                    this.name.FamilyName = value;
                    this.OnPropertyChanged("FamilyName");
                }
            }
        }

        public string MiddleName
        {
            get { return this.name.MiddleName; }
            set
            {
                if (this.name.MiddleName != value)
                {
                    this.name.MiddleName = value;
                    this.OnPropertyChanged("MiddleName");
                }
            }
        }

        public string Formatted
        {
            get { return this.name.Formatted; }
            set
            {
                if (this.name.Formatted != value)
                {
                    this.name.Formatted = value;
                    this.OnPropertyChanged("Formatted");
                }
            }
        }

        public string HonorificPrefix
        {
            get { return this.name.HonorificPrefix; }
            set
            {
                if (this.name.HonorificPrefix != value)
                {
                    this.name.HonorificPrefix = value;
                    this.OnPropertyChanged("HonorificPrefix");
                }
            }
        }

        public string HonorificSuffix
        {
            get { return this.name.HonorificSuffix; }
            set
            {
                if (this.name.HonorificSuffix != value)
                {
                    this.name.HonorificSuffix = value;
                    this.OnPropertyChanged("HonorificSuffix");
                }
            }
        }

        public bool IsNameDetailsVisible
        {
            get { return this.isNameDetailsVisible; }
            set
            {
                if (this.isNameDetailsVisible != value)
                {
                    this.isNameDetailsVisible = value;
                    this.OnPropertyChanged("IsNameDetailsVisible");
                }
            }
        }

        /// <summary>
        /// Both arguments must be non-null: a null name fails on the first name property read or
        /// write, and a null parent fails only when the hide command runs.
        /// </summary>
        public ContactNameViewModel(ContactViewModel parentViewModel, ContactName name)
        {
            this.parentViewModel = parentViewModel;
            this.name = name;

            this.HideNameDetailsCommand = new DelegateCommand(this.HideNameDetails);
            // The field already defaults to false, so this assignment raises no event; the panel
            // simply starts hidden.
            this.IsNameDetailsVisible = false;
        }

        public void Show()
        {
            this.IsNameDetailsVisible = true;
        }

        private void HideNameDetails()
        {
            // The full name is refreshed before hiding, so the parent picks up the parts as they
            // were edited while the panel was open.
            this.parentViewModel.UpdateFullName();
            this.IsNameDetailsVisible = false;
        }

        /// <summary>
        /// Subclasses can override this to react to changes, and must call the base method for the
        /// event to still be raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a subscriber detaches in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
