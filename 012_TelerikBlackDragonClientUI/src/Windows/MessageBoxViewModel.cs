/*
 * Holds a message box's content for binding: a message, a caption, an information link and an
 * optional sequence of items. Each setter raises PropertyChanged only when the value changes.
 * Instances are built directly or from a MessageBoxData record.
 */
using Telerik.BlackDragon.Client.Services;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.UI.Windows
{
    public class MessageBoxViewModel : NotificationObject
    {
        private string message;
        private string informationUrl;
        private string caption;
        private IEnumerable<object> items;

        public string Message
        {
            get { return this.message; }
            set
            {
                if (this.message != value)
                {
                    this.message = value;
                    RaisePropertyChanged("Message");
                }
            }
        }

        public string InformationUrl
        {
            get { return this.informationUrl; }
            set
            {
                if (this.informationUrl != value)
                {
                    this.informationUrl = value;
                    RaisePropertyChanged("InformationUrl");
                }
            }
        }

        public string Caption
        {
            get { return this.caption; }
            set
            {
                if (this.caption != value)
                {
                    this.caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public IEnumerable<object> Items
        {
            get { return this.items; }
            set
            {
                // Items is compared by reference, so assigning a new sequence with the same
                // elements still notifies.
                if (this.items != value)
                {
                    this.items = value;
                    RaisePropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// Computed on each read and not announced when Items changes, so bindings see a new value
        /// only when they read it again.
        /// </summary>
        public bool HasItems { get { return this.Items.Any(); } }

        public MessageBoxViewModel(string message, string informationUrl, string caption, IEnumerable<object> items)
        {
            this.Message = message;
            this.InformationUrl = informationUrl;
            this.Caption = caption;
            // A null sequence becomes empty, so HasItems returns false for a fresh instance
            // instead of failing.
            this.Items = items ?? Enumerable.Empty<object>();
        }

        public static MessageBoxViewModel FromMessageBoxData(MessageBoxData messageBoxData)
        {
            // Copies the record's fields one to one; the constructor applies the same null
            // handling for Items.
            return new MessageBoxViewModel(messageBoxData.Message, messageBoxData.InformationUrl, messageBoxData.Caption, messageBoxData.Items);
        }
    }
}
