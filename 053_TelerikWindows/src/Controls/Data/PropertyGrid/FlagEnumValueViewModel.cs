/*
 * Represents one selectable member of a flags enum. It adds a check state and a numeric flag to
 * the base member data and raises its own change notifications for them.
 */
using Telerik.Windows.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class FlagEnumValueViewModel : EnumMemberViewModel, INotifyPropertyChanged
    {
        private bool isSelected;
        private object flagValue;

        /// <summary>
        /// Because the class lists INotifyPropertyChanged itself, this new event is the one
        /// interface consumers subscribe to. It hides any base event of that name.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        public object FlagValue
        {
            get
            {
                return this.flagValue;
            }
            set
            {
                // The comparison checks object references, so a separately boxed number with the
                // same value still counts as a change.
                if (value != this.flagValue)
                {
                    this.flagValue = value;
                    this.OnPropertyChanged("FlagValue");
                }
            }
        }

        public FlagEnumValueViewModel(object value, string name, string description, long flagValue)
            : base(value, name, description)
        {
            // Stored as a boxed long, which the editor reads back with Convert.ToInt64.
            this.flagValue = flagValue;
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, args);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returning Name makes text displays show the member name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
