namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq;

    /// <summary>
    /// Provides dynamic properties manipulation to be used in editing scenarios.
    /// </summary>
	public class PropertySet : DynamicObject, INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly Func<string, object, string> validationFunc;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySet"/> class.
        /// </summary>
        public PropertySet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySet"/> class using custom validation logic.
        /// </summary>
        /// <param name="validationFunc">
        /// First argument is the name of the property  that is being validated. The second argument is the value of the property.
        /// The function should return <c ref="null"/> if the property is valid or string otherwise.
        /// </param>
        public PropertySet(Func<string, object, string> validationFunc)
        {
            this.validationFunc = validationFunc;
        }

        /// <summary>
        /// Provides override for getting dynamic member.
        /// </summary>
        /// <param name="binder">Provides information about the getter.</param>
        /// <param name="result">Gets the dynamically assigned value.</param>
        /// <returns><c>true</c> if the property exists; otherwise, <c>false</c>.</returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            string name = binder.Name;
            return this.properties.TryGetValue(name, out result);
        }

        /// <summary>
        /// Provides override for setting dynamic member.
        /// </summary>
        /// <param name="binder">Provides information about the setter.</param>
        /// <param name="value">The value that will be set.</param>
        /// <returns>Always <c ref="true"/>.</returns>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Once a key holds a non-null value, later assignments are converted to that value's
            // runtime type. A failed conversion throws here, unlike in the indexer.
            if (this.properties.ContainsKey(binder.Name) && this.properties[binder.Name] != null)
            {
                Type type = this.properties[binder.Name].GetType();
                this.properties[binder.Name] = Convert.ChangeType(value, type, null);
            }
            else
            {
                // A new key, or one holding null, takes the value as given, so the type is fixed
                // by the first non-null assignment.
                this.properties[binder.Name] = value;
            }

            this.OnPropertyChanged(binder.Name);
            return true;
        }

        /// <summary>
        /// Provides indexer for the <see cref="PropertySet"/>.
        /// </summary>
        /// <param name="property">The property for which we want to set the value.</param>
        /// <returns>The value for the requested property.</returns>
        public object this[string property]
        {
            get
            {
                if (this.properties.ContainsKey(property))
                {
                    return this.properties[property];
                }
                // Unknown keys read as null, so a missing key cannot be told apart from a key set
                // to null.
                return null;
            }
            set
            {
                if (!this.properties.ContainsKey(property))
                {
                    this.properties.Add(property, value);
                }
                else if (this.properties[property] != null)
                {
                    Type t = this.properties[property].GetType();
                    try
                    {
                        // A string slot accepts a non-string value as it is, replacing the string
                        // without converting it.
                        if (t == typeof(string) && value != null && value.GetType() != typeof(string))
                        {
                            this.properties[property] = value;
                        }
                        else
                        {
                            this.properties[property] = Convert.ChangeType(value, t, null);
                        }
                    }
                    catch
                    {
                        // If conversion fails, the raw value is stored anyway. As a result, a
                        // slot's type can change, and later assignments convert to the new type.
                        this.properties[property] = value;
                    }
                }
                else
                {
                    this.properties[property] = value;
                }

                this.OnPropertyChanged(property);
            }
        }

        /// <summary>
        /// Returns all the dynamic property names as string enumeration.
        /// </summary>
        /// <returns>All the dynamic property names.</returns>
        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return this.properties.Keys;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="fileName">The name of the changed property.</param>
        protected void OnPropertyChanged(string fileName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(fileName));
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        [Browsable(false)]
        public string Error
        {
            // This object never reports an object-level error. Only per-property errors come from
            // the validation function.
            get { return null; }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                if (this.validationFunc != null)
                {
                    // Binding paths such as "[Name]" or "Items[Name]" are reduced to the last
                    // bracket-free segment. For example, "Items[Name]" gives "Name".
                    string property = columnName.Split(new[] {'[', ']'}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                    // A missing property reaches the validation function as a null value.
                    return this.validationFunc(property, this[property]);
                }

                return null;
            }
        }
	}
}
