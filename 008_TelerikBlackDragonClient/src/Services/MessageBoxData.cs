namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.BlackDragon.Client.Core;

    /// <summary>
    /// Represents the data of <see cref="IMessageBoxService" />.
    /// </summary>
    public class MessageBoxData : IEquatable<MessageBoxData>
    {
        /// <summary>
        /// Gets or set the message box owner object.
        /// </summary>
        public object Owner { get; set; }

        /// <summary>
        /// Gets or set the message box user state object.
        /// </summary>
        public object State { get; set; }

        /// <summary>
        /// Gets or set the message box image.
        /// </summary>
        public NotificationImage Image { get; set; }

        /// <summary>
        /// Gets or set the message box buttons.
        /// </summary>
        public MessageBoxButton Button { get; set; }

        /// <summary>
        /// Gets or set the message box items list.
        /// </summary>
        public IEnumerable<object> Items { get; set; }

        /// <summary>
        /// Gets or set the message box caption.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or set the message box message text.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or set the message box link to additional information.
        /// </summary>
        public string InformationUrl { get; set; }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode()
        {
            // Overflow is expected while mixing; unchecked keeps wrapping even if the project
            // enables checked arithmetic.
            unchecked
            {
                var result = 17;
                // Seed 17 and multiplier 23 mix each field in order, e.g. an all-null object with
                // zero-valued Image and Button hashes to 17·23^8 wrapped to 32 bits.
                result = (result * 23) + (this.Owner != null ? this.Owner.GetHashCode() : 0);
                result = (result * 23) + (this.State != null ? this.State.GetHashCode() : 0);
                result = (result * 23) + this.Image.GetHashCode();
                result = (result * 23) + this.Button.GetHashCode();
                // The running result is passed in so every item continues the same chain; a null
                // Items contributes 0, while an empty one just carries the result through
                // unchanged.
                result = (result * 23) + (this.Items != null ? this.GetItemsHashCode(result) : 0);
                result = (result * 23) + (this.Caption != null ? this.Caption.GetHashCode() : 0);
                result = (result * 23) + (this.Message != null ? this.Message.GetHashCode() : 0);
                result = (result * 23) + (this.InformationUrl != null ? this.InformationUrl.GetHashCode() : 0);
                return result;
            }
        }

        private int GetItemsHashCode(int result)
        {
            // Items is enumerated each time, so a lazy sequence is re-run and can hash differently
            // if its contents change.
            foreach (var item in this.Items)
            {
                result = (result * 23) + (item != null ? item.GetHashCode() : 0);
            }

            return result;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        ///   <c>true</c> if the current object is equal to the other parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(MessageBoxData other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Scalar fields are compared first so the costlier Items comparison runs only when
            // they all match.
            var valuesAreEqual = Equals(this.Owner, other.Owner) && Equals(this.State, other.State)
                               && this.Image.Equals(other.Image) && this.Button.Equals(other.Button)
                               && Equals(this.Caption, other.Caption) && Equals(this.Message, other.Message)
                               && Equals(this.InformationUrl, other.InformationUrl);
            if (valuesAreEqual)
            {
                // Static Equals covers the same reference and both null, and also defers to a
                // collection's own Equals override.
                if (Equals(this.Items, other.Items))
                {
                    return true;
                }

                // Exactly one side null means unequal; both-null was already handled above.
                if (ReferenceEquals(this.Items, null) || ReferenceEquals(other.Items, null))
                {
                    return false;
                }

                // Order matters: the same items in another order are unequal, matching the
                // order-sensitive hash.
                return this.Items.SequenceEqual(other.Items);
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> to compare with the current <see cref="T:System.Object" />.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />; otherwise, false.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // A subclass instance passes this cast and is compared only on the fields declared
            // here.
            var other = obj as MessageBoxData;
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }
    }
}
