/*
 * A bindable holder for a notification's message, date and link URL. Each setter stores the value
 * and raises PropertyChanged with the property's name only when the value actually changes.
 */
using System;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels
{
    public class NotificationViewModel : NotificationObject
    {
        private string message;
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                if (message != value)
                {
                    message = value;
                    RaisePropertyChanged("Message");
                }
            }
        }


        private DateTime date;
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                // DateTime equality compares ticks and ignores Kind, so the same clock time with a
                // different Kind raises no change.
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged("Date");
                }
            }
        }

        private string url;
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                if (url != value)
                {
                    url = value;
                    RaisePropertyChanged("Url");
                }
            }
        }

    }
}
