using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Data;


namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This class represents an additional data of spatial item.
    /// </summary>
    public class ExtendedData : INotifyPropertyChanged
    {
        private Dictionary<string, object> propertyValues = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the ExtendedData class.
        /// </summary>
        /// <param name="propertySet">Extended properties that this ExtendedData can expose.</param>
        public ExtendedData(ExtendedPropertySet propertySet)
        {
            if (propertySet == null)
            {
                throw new ArgumentNullException("propertySet");
            }

            this.PropertySet = propertySet;

            // Every registered property starts at its default, so GetValue returns null only for
            // properties registered later.
            SetDefaults();
        }

        /// <summary>
        /// This event occurs when an extended property value is changed.
        /// </summary>
        public event EventHandler<ExtendedPropertyChangedEventArgs> ExtendedPropertyChanged;

        /// <summary>
        /// This event occurs when an extended property value is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the ExtendedData.
        /// </summary>
        public ExtendedData Data
        {
            // Returns itself so bindings can target the "Data" path. Change events name "Data" so
            // that such bindings refresh.
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the extened property set.
        /// </summary>
        public ExtendedPropertySet PropertySet { get; private set; }

        /// <summary>
        /// Gets a formatted string based on registered extended properties.
        /// </summary>
        /// <param name="format">The format string. The format is based on registered extended properties.</param>
        /// <returns>The formatted string based on extended properties.</returns>
        public object this[string format]
        {
            get
            {
                // The current UI culture is used both to format values and to parse values that
                // are assigned.
                string lang = System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
                return ExtendedDataConverter.GetFormattedValue(this, format, lang);
            }

            set
            {
                string lang = System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
                ExtendedDataConverter.SetValue(this, format, lang, value);
            }
        }

        /// <summary>
        /// Gets a formatted string based on registered extended properties.
        /// </summary>
        /// <param name="format">The format. The format is based on registered extended properties.</param>
        /// <param name="lang">The language.</param>
        /// <returns>The formatted string based on extended properies.</returns>
        public object this[string format, string lang]
        {
            get
            {
                return ExtendedDataConverter.GetFormattedValue(this, format, lang);
            }
        }

        /// <summary>
        /// Deep copies this ExtendedData object and returns the clone instance.
        /// </summary>
        /// <returns>The clone instance.</returns>
        public ExtendedData Clone()
        {
            // Shares the same property set and makes a shallow copy of the values. Reference-type
            // values are not duplicated.
            ExtendedData clonedData = new ExtendedData(this.PropertySet);
            clonedData.propertyValues = new Dictionary<string, object>(this.propertyValues);
            return clonedData;
        }

        /// <summary>
        /// Gets the data binding for specific extended property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The data binding for the property.</returns>
        public Binding GetPropertyBinding(string propertyName)
        {
            Binding binding = null;
            if (this.PropertySet.ContainsKey(propertyName))
            {
                binding = new Binding();
                binding.Source = this;
                binding.Converter = new ExtendedDataConverter();
                binding.ConverterParameter = propertyName;
            }

            return binding;
        }

        /// <summary>
        /// Gets the value for the specific extended property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The value of the property.</returns>
        public object GetValue(string propertyName)
        {
            object value = null;
            if (this.propertyValues.ContainsKey(propertyName))
            {
                value = propertyValues[propertyName];
            }

            return value;
        }

        /// <summary>
        /// Indicates whether extended data has specific property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>True if this extended data property exists; otherwise false.</returns>
        public bool HasValue(string propertyName)
        {
            return this.PropertySet.ContainsKey(propertyName);
        }

        /// <summary>
        /// Sets the defaults for extended data properties.
        /// </summary>
        public void SetDefaults()
        {
            foreach (ExtendedProperty property in this.PropertySet.Values)
            {
                this.propertyValues[property.Name] = property.Default;
            }
        }

        /// <summary>
        /// Sets the value for specific extended data property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="propertyValue">The value of the property.</param>
        public void SetValue(string propertyName, object propertyValue)
        {
            this.SetValue(propertyName, propertyValue, true);
        }

        /// <summary>
        /// Sets the value for specific extended data property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="propertyValue">The value of the property.</param>
        /// <param name="fireEvent">If false property changed event will not be raised.</param>
        public void SetValue(string propertyName, object propertyValue, bool fireEvent)
        {
            if (this.PropertySet.ContainsKey(propertyName))
            {
                ExtendedProperty property = this.PropertySet[propertyName];
                object oldValue = null;
                this.propertyValues.TryGetValue(propertyName, out oldValue);

                // No conversion is done. Any value other than null must already be of the
                // property's exact type, so an int for a double property throws ArgumentException.
                if (propertyValue == null || property.Type.IsInstanceOfType(propertyValue))
                {
                    this.propertyValues[propertyName] = propertyValue;
                    if (fireEvent)
                    {
                        // Fires even when the new value equals the old value.
                        OnPropertyChanged(property, oldValue, propertyValue);
                    }
                }
                else
                {
                    string errorMessage = string.Format("Invalid type of the value for the property {0}. Passed: {1}. Expected: {2}.",
                        propertyName, propertyValue.GetType().FullName, property.Type.FullName);
                    throw new ArgumentException(errorMessage, "propertyValue");
                }
            }
        }

        private void OnPropertyChanged(ExtendedProperty property, object oldValue, object newValue)
        {
            if (this.ExtendedPropertyChanged != null)
            {
                ExtendedPropertyChangedEventArgs e = new ExtendedPropertyChangedEventArgs(property, oldValue, newValue);
                this.ExtendedPropertyChanged(this, e);
            }

            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs("Data");
                this.PropertyChanged(this, e);
            }
        }
    }
}
