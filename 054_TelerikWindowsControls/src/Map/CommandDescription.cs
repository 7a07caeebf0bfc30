namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// A command shown by the map's command bar or zoom bar: the command, its parameter, and how
    /// it is drawn (a data template or an image).
    /// </summary>
    public class CommandDescription : INotifyPropertyChanged
    {
        private bool isAllowed = true;
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the command.</summary>
        public ICommand Command { get; set; }

        /// <summary>Gets or sets the parameter the command is run with.</summary>
        public object CommandParameter { get; set; }

        /// <summary>Gets or sets the template that draws the command.</summary>
        public DataTemplate DataTemplate { get; set; }

        /// <summary>Gets or sets the image of the command.</summary>
        public Uri ImageUri { get; set; }

        /// <summary>Gets or sets a value indicating whether the command is offered.</summary>
        public bool IsAllowed
        {
            get
            {
                return this.isAllowed;
            }

            set
            {
                if (this.isAllowed != value)
                {
                    this.isAllowed = value;
                    this.OnPropertyChanged("IsAllowed");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the command is the selected one.</summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
