namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    /// <summary>
    /// Represents a VM for Name-Value pair.
    /// </summary>
    /// <typeparam name="TName">The type of the name.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    public abstract class NameValueViewModelBase<TName, TValue> : NotificationObject
    {
        private TName name;
        private TValue value;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public TName Name
        {
            get
            {
                return this.name;
            }

            set
            {
                // Default equality avoids null reference errors for reference types and boxing for
                // value types.
                if (!EqualityComparer<TName>.Default.Equals(this.name, value))
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                }
           }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public TValue Value
        {
            get
            {
                return this.value;
            }

            set
            {
                if (!EqualityComparer<TValue>.Default.Equals(this.value, value))
                {
                    this.value = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }

        public override string ToString()
        {
            // A null name gives an empty string, not null.
            return Convert.ToString(this.Name);
        }
    }
}
