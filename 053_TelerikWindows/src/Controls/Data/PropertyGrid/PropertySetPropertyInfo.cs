using System;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents various information - PropertyName, PropertyType, CurrentContextValue and AdditionalProperties.
    /// </summary>
    public class PropertySetPropertyInfo
    {
        object[] customAttributes;

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        internal string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the type of the property.
        /// </summary>
        /// <value>The type of the property.</value>
        internal Type PropertyType { get; set; }

        /// <summary>
        /// Gets or sets the value of the target with PropertyName property.
        /// </summary>
        /// <value>The value of the target.</value>
        internal object CurrentContextValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the property is read only.
        /// </summary>
        internal bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the custom attributes of the property.
        /// </summary>
        internal object[] CustomAttributes
        {
            get
            {
                return this.customAttributes;
            }
            set
            {
                this.customAttributes = value;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="PropertySetPropertyInfo"/> instances have equivalent values.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            PropertySetPropertyInfo targetInfo = obj as PropertySetPropertyInfo;
            // Equality uses only the name and the type. The value, the read-only flag and the
            // attributes are ignored, matching GetHashCode.
            return targetInfo != null && targetInfo.PropertyType == this.PropertyType && targetInfo.PropertyName == this.PropertyName;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Throws when PropertyName or PropertyType is null, so both must be set before the
            // instance is hashed.
            return this.PropertyName.GetHashCode() ^ this.PropertyType.GetHashCode();
        }
    }
}
