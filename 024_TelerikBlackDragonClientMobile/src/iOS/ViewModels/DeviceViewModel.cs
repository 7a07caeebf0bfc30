/*
 * Holds one paired iOS device for binding: its identifier, its display name and its model. Each
 * setter raises a change notification only when the new value differs, so assigning the same text
 * again stays silent. DevicesViewModel creates these objects and fills in the name and model from
 * the devices that are currently connected.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    public class DeviceViewModel : NotificationObject
    {
        private string identifier;

        public string Identifier
        {
            get
            {
                return this.identifier;
            }

            set
            {
                if (this.identifier != value)
                {
                    this.identifier = value;
                    this.RaisePropertyChanged("Identifier");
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
                    this.RaisePropertyChanged("DisplayName");
                }
            }
        }

        private string model;
        public string Model
        {
            get
            {
                return this.model;
            }

            set
            {
                if (this.model != value)
                {
                    this.model = value;
                    this.RaisePropertyChanged("Model");
                }
            }
        }
    }
}
