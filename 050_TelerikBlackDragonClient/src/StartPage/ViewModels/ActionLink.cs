namespace Telerik.BlackDragon.Client.StartPage.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Represents link to some action with specified tag object.
    /// </summary>
    /// <typeparam name="TTag">Type of the link tag object.</typeparam>
    public class ActionLink<TTag> : NameValueViewModelBase<string, ICommand>
    {
        /// <summary>
        /// Lets a command parameter be bound from this value, such as a link address or a recent
        /// project.
        /// </summary>
        private TTag tag;

        public TTag Tag
        {
            get
            {
                return this.tag;
            }

            set
            {
                // Setting an equal value raises no change notification, which keeps bindings from
                // refreshing needlessly.
                if (!EqualityComparer<TTag>.Default.Equals(this.tag, value))
                {
                    this.tag = value;
                    this.RaisePropertyChanged("Tag");
                }
            }
        }
    }

    /// <summary>
    /// Represents link to some action.
    /// </summary>
    public class ActionLink : ActionLink<string>
    {
    }
}
