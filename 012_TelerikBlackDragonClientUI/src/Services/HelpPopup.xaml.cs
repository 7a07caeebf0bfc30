/*
 * A user control for a help popup that exposes a string-to-string Items dictionary with change
 * notification, and passes extra content on to a ContentControl element named in its XAML.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Telerik.BlackDragon.Client.UI.Services
{
    public partial class HelpPopup : UserControl, INotifyPropertyChanged
    {
        public HelpPopup()
        {
            InitializeComponent();
        }

        IDictionary<string, string> items;       
        public IDictionary<string, string> Items 
        {
            get { return this.items; }
            set
            {
                // Compares by reference, so assigning the same dictionary again does nothing, and
                // changing the dictionary in place raises no notification.
                if (this.items != value)
                {
                    this.items = value;
                    this.OnPropertyChanged("Items");
                }
            }
        }

        public object AditionalContent
        {
            // Reads and writes the inner element directly with no change notification, so it works
            // only once InitializeComponent has created that element.
            get { return this.ContentControl.Content; }
            set { this.ContentControl.Content = value; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
