using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This class represents additional property
    /// for some spatial item.
    /// </summary>
    public class ExtendedProperty
    {
        /// <summary>
        /// Holds one field's name, display name, type and default. The default must be null or an
        /// instance of the type.
        /// </summary>
        private string propertyName;
        private string displayName;
        private Type propertyType;
        private object defaultValue;

        /// <summary>
        /// Initializes new instance of ExtendedProperty class.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="displayName">The display name of the property.</param>
        /// <param name="propertyType">The type of the property.</param>
        /// <param name="defaultValue">The default value for this property.</param>
        public ExtendedProperty(string propertyName, string displayName, Type propertyType, object defaultValue)
        {
            this.propertyName = propertyName;
            this.displayName = displayName;
            this.propertyType = propertyType;

            // IsInstanceOfType does no conversion, so an int default for a double property throws.
            if (defaultValue == null || this.propertyType.IsInstanceOfType(defaultValue))
            {
                this.defaultValue = defaultValue;
            }
            else
            {
                string errorMessage = string.Format("Invalid type of the default value for the property {0}. Passed: {1}. Expected: {2}.",
                    this.propertyName, defaultValue.GetType().FullName, this.propertyType.FullName);
                throw new ArgumentException(errorMessage, "defaultValue");
            }
        }

        /// <summary>
        /// Gets the name of the ExtendedProperty.
        /// </summary>
        public string Name
        {
            get
            {
                return this.propertyName;
            }
        }

        /// <summary>
        /// Gets the Type of the ExtendedProperty.
        /// </summary>
        public Type Type
        {
            get
            {
                return this.propertyType;
            }
        }

        /// <summary>
        /// Gets the default value for the ExtendedProperty.
        /// </summary>
        public object Default
        {
            get
            {
                return this.defaultValue;
            }
        }
    }

    /// <summary>
    /// This specific EventArgs are raised when an extended property is changed.
    /// </summary>
    public class ExtendedPropertyChangedEventArgs : EventArgs
    {
        private ExtendedProperty extendedProperty;
        private object oldValue;
        private object newValue;

        /// <summary>
        /// Initializes new instance of the ExtendedPropertyChangedEventArgs class.
        /// </summary>
        /// <param name="property">The extended property.</param>
        /// <param name="oldValue">The value of property before change was done.</param>
        /// <param name="newValue">The value of the property after change was done.</param>
        public ExtendedPropertyChangedEventArgs(ExtendedProperty property, object oldValue, object newValue)
        {
            this.extendedProperty = property;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>
        /// Gets the ExtendedProperty that is changed.
        /// </summary>
        public ExtendedProperty Property
        {
            get
            {
                return this.extendedProperty;
            }
        }

        /// <summary>
        /// Gets the value of the property before the change occured.
        /// </summary>
        public object OldValue
        {
            get
            {
                return this.oldValue;
            }
        }

        /// <summary>
        /// Gets the value of the property after the change occured.
        /// </summary>
        public object NewValue
        {
            get
            {
                return this.newValue;
            }
        }
    }

    /// <summary>
    /// This class represents a set of extended properties.
    /// </summary>
    [TypeConverter(typeof(ExtendedPropertySetConverter))]
    [Serializable]
    public class ExtendedPropertySet : Dictionary<string, ExtendedProperty>
    {
        /// <summary>
        /// Initializes new instance of ExtendedPropertySet class.
        /// </summary>
        public ExtendedPropertySet()
            : base()
        {
        }

        /// <summary>
        /// Initializes new instance of the ExtendedPropertySet class.
        /// </summary>
        protected ExtendedPropertySet(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        /// <summary>
        /// Gets the ExtendedProperty with key = propertyName.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The property.</returns>
        public new ExtendedProperty this[string propertyName]
        {
            get
            {
                ExtendedProperty property = null;
                this.TryGetValue(propertyName, out property);
                return property;
            }
        }

        /// <summary>
        /// Parses a string extended property set representation.
        /// </summary>
        /// <param name="source">The extended property string.</param>
        /// <returns>The extended property set.</returns>
        public static ExtendedPropertySet Parse(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                // Null and empty input raise ArgumentNullException before the try, so they are not
                // wrapped as FormatException.
                throw new ArgumentNullException("source");
            }

            try
            {
                ExtendedPropertySet propertySet = new ExtendedPropertySet();
                char[] delimiters = new char[] { ',', ' ' };

                string extendedPropertySet = PrepareCoordinates(source);
                // Consecutive delimiters produce empty tokens, which changes the pairing and can
                // trip the odd-count check.
                string[] extendedProperties = extendedPropertySet.Split(delimiters);

                if (extendedProperties.Length % 2 != 0)
                {
                    throw new FormatException("Input string was not in a correct format.");
                }

                for (int i = 0; i < extendedProperties.Length; i += 2)
                {
                    string name = extendedProperties[i];
                    string type = extendedProperties[i + 1];
                    // Unknown type names fall back to string rather than failing.
                    Type fieldType = GetFieldType(type);
                    object defaultValue = GetDefaultValue(fieldType);
                    propertySet.RegisterProperty(name, name, fieldType, defaultValue);
                }

                return propertySet;
            }
            catch (Exception ex)
            {
                // Every failure inside, including the odd-count one, is rethrown as
                // FormatException, with the cause kept as InnerException.
                throw new FormatException("Input string was not in a correct format.", ex);
            }
        }

        /// <summary>
        /// Registers a new extended property that can be passed with spatial data item.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="displayName">The display name of the property.</param>
        /// <param name="propertyType">The type of the property.</param>
        /// <param name="defaultValue">The default value for this property.</param>
        public void RegisterProperty(string propertyName, string displayName, Type propertyType, object defaultValue)
        {
            ExtendedProperty property = new ExtendedProperty(propertyName, displayName, propertyType, defaultValue);
            // Add throws on a duplicate name, so a name cannot be registered twice.
            this.Add(propertyName, property);
        }

        private static Type GetFieldType(string stringType)
        {
            Type type = typeof(string);
            string typeString = stringType;
            switch (typeString)
            {
                case "int":
                    type = typeof(int);
                    break;

                case "long":
                    type = typeof(long);
                    break;

                case "short":
                    type = typeof(short);
                    break;

                case "ushort":
                    type = typeof(ushort);
                    break;

                case "float":
                    type = typeof(float);
                    break;

                case "double":
                    type = typeof(double);
                    break;

                case "bool":
                    type = typeof(bool);
                    break;
            }

            return type;
        }

        private static object GetDefaultValue(Type type)
        {
            object value = string.Empty;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(ushort) || type == typeof(float) || type == typeof(double))
            {
                value = Convert.ChangeType(0, type, CultureInfo.InvariantCulture);
            }
            else if (type == typeof(bool))
            {
                value = false;
            }

            return value;
        }

        /// <summary>
        /// Normalises whitespace in the same way as coordinate text. The third step collapses
        /// triples, so in "a,int,x b,int" the ",x" is dropped.
        /// </summary>
        private static string PrepareCoordinates(string coordinates)
        {
            // Replace all spaces between coordinates with single space.
            Regex regex = new Regex(@"[\f\r\t\v\x85\p{Z}]*,[\f\r\t\v\x85\p{Z}]*");
            coordinates = regex.Replace(coordinates, ",");
            regex = new Regex(@"\s+");
            coordinates = regex.Replace(coordinates, " ");

            // Extract from 3-dimensional coordinates(longitude,latitude,altitude) 2-dimensional coordinate(longitude,latitude).
            regex = new Regex(@"(^|\s)([^,\s]+,[^,\s]+),[^,\s$]*(?=\s|$)");
            coordinates = regex.Replace(coordinates, "$1$2");

            // Remove space at the begining and end.
            return coordinates.Trim();
        }
    }

    /// <summary>
    /// This class converts extended property set object to and from a text representation.
    /// </summary>
    public class ExtendedPropertySetConverter : TypeConverter
    {
        /// <summary>
        /// Determines whether this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">The format context (not used).</param>
        /// <param name="sourceType">The specified type.</param>
        /// <returns>True if this converter can convert an object in the specified type; otherwise false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts a string to a ExtendedPropertySet object.
        /// </summary>
        /// <param name="context">The format context (not used).</param>
        /// <param name="culture">The culture info (not used).</param>
        /// <param name="value">The string to parse.</param>
        /// <returns>A ExtendedPropertySet if the parsing was successful; otherwise null.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null or empty text gives null rather than an exception. Any other text goes to Parse
            // and can throw FormatException.
            string stringValue = value as string;
            if (!string.IsNullOrEmpty(stringValue))
            {
                ExtendedPropertySet propertySet = ExtendedPropertySet.Parse(stringValue);
                return propertySet;
            }

            return null;
        }
    }
}
