using System;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents extended version of a <see cref="DynamicPropertyDescriptor"/>, which holds
    /// additional information about the <see cref="PropertyType"/> of the associated property.
    /// </summary>
    internal class PropertySetPropertyDescriptor : DynamicPropertyDescriptor
    {
        private readonly Type propertyType;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySetPropertyDescriptor" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="componentType">Type of the component.</param>
        public PropertySetPropertyDescriptor(string name, Type componentType)
            : base(name, componentType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySetPropertyDescriptor" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="propertyType">The type of the property.</param>
        public PropertySetPropertyDescriptor(string name, Type componentType, Type propertyType)
            : base(name, componentType)
        {
            this.propertyType = propertyType;
        }

        /// <summary>
        /// When overridden in a derived class, gets the type of the property.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Type" /> that represents the type of the property.
        /// </value>
        public override Type PropertyType
        {
            // Falls back to object when no property type was given, as with the two-argument
            // constructor.
            get { return this.propertyType ?? typeof(object); }
        }
    }
}
