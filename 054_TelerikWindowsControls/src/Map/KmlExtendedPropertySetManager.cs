/*
 * Builds the ExtendedData values of KML placemarks from Data, SchemaData and Schema elements, in
 * one of two modes fixed at construction. With a default property set, new data starts on that set
 * and only properties already in it are filled, apart from name and description, which are always
 * added. Without one, properties are created on demand and sets are shared through propertySets:
 * Schema elements register a set for SchemaData to use, and CreateExtendedData reuses an earlier
 * set that has the same field names. A Schema must be registered before the SchemaData that names
 * it, and one lock guards propertySets.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Linq;

    internal class KmlExtendedPropertySetManager
    {
        /// <summary>
        /// SetDataFromShema copies both of these properties across whenever it replaces the data
        /// with schema-based data.
        /// </summary>
        public const string PlacemarkName = "Placemark.Name";
        public const string PlacemarkDescription = "Placemark.Description";
        private ExtendedPropertySet defaultPropertySet;
        private readonly object synchronizationRoot = new object();
        /// <summary>
        /// Keys are either "#" plus a Schema id, or a comma-joined sorted list of field names such
        /// as "area,name,pop".
        /// </summary>
        private Dictionary<string, ExtendedPropertySet> propertySets = new Dictionary<string, ExtendedPropertySet>();

        public KmlExtendedPropertySetManager(ExtendedPropertySet propertySet)
        {
            this.defaultPropertySet = propertySet;
        }

        /// <summary>
        /// Collects the direct SimpleField children that have a non-empty name into a new set; a
        /// schema with no id, or an empty one, is ignored. Registering a second schema with the
        /// same id throws, because Dictionary.Add rejects a duplicate key.
        /// </summary>
        public void RegisterSchema(XElement schema)
        {
            XAttribute attribute = schema.Attribute("id");
            if (attribute != null)
            {
                string id = attribute.Value;
                if (!string.IsNullOrEmpty(id))
                {
                    ExtendedPropertySet propertySet = ShapeReaderHelper.CreateExtendedPropertySet();

                    for (XNode schemaElement = schema.FirstNode; schemaElement != null; schemaElement = schemaElement.NextNode)
                    {
                        XElement element = schemaElement as XElement;
                        if (element != null && element.NodeType == XmlNodeType.Element && element.Name.LocalName == "SimpleField")
                        {
                            attribute = element.Attribute("name");
                            if (attribute != null)
                            {
                                string fieldName = attribute.Value;
                                if (!string.IsNullOrEmpty(fieldName))
                                {
                                    RegisterProperty(propertySet, element, fieldName);
                                }
                            }
                        }
                    }

                    lock (this.synchronizationRoot)
                    {
                        this.propertySets.Add("#" + id, propertySet);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the data when it is null, then adds Placemark.Name as a string property with
        /// display name Name if it is absent, even into the default set or a registered schema set,
        /// and stores the value.
        /// </summary>
        public ExtendedData SetPlacemarkName(string value, ExtendedData data)
        {
            data = this.CreateIfEmpty(data);
            SetDataValue(data, PlacemarkName, "Name", value, true);
            return data;
        }

        public ExtendedData SetPlacemarkDescription(string value, ExtendedData data)
        {
            data = this.CreateIfEmpty(data);
            SetDataValue(data, PlacemarkDescription, "Description", value, true);
            return data;
        }

        /// <summary>
        /// Only direct Data and SchemaData children count. A SchemaData can swap data for a new
        /// object on another set, so callers must use the returned reference rather than their
        /// argument.
        /// </summary>
        public ExtendedData CreateExtendedData(XElement element, ExtendedData data)
        {
            data = this.CreateIfEmpty(data);

            for (var node = element.FirstNode; node != null; node = node.NextNode)
            {
                element = node as XElement;
                if (element != null && element.NodeType == XmlNodeType.Element)
                {
                    switch (element.Name.LocalName)
                    {
                        case "Data":
                            this.SetData(data, element);
                            break;
                        case "SchemaData":
                            data = this.SetDataFromShema(data, element);
                            break;                        
                    }
                }
            }

            if (this.defaultPropertySet == null)
            {
                data = this.CheckPropertySetDuplicate(data);
            }

            return data;
        }

        /// <summary>
        /// Missing, empty or unlisted type values, such as "uint", give string.
        /// </summary>
        private static Type GetFieldType(XElement element)
        {
            Type type = typeof(string);
            XAttribute attribute = element.Attribute("type");
            string typeString = "string";
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                typeString = attribute.Value;
            }

            switch (typeString)
            {
                case "int":
                    type = typeof(int);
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

        /// <summary>
        /// Returns a zero of exactly the given type, for example (short)0 for short, so the default
        /// matches the registered type; bool gets false and every other type an empty string.
        /// </summary>
        private static object GetDefaultValue(Type type)
        {
            object defaultValue = string.Empty;
            if (type == typeof(int) || type == typeof(short) || type == typeof(ushort) || type == typeof(float) || type == typeof(double))
            {
                defaultValue = Convert.ChangeType(0, type, CultureInfo.InvariantCulture);
            }
            else if (type == typeof(bool))
            {
                defaultValue = false;
            }

            return defaultValue;
        }

        /// <summary>
        /// With create set, an unknown name is registered as a string property; without it, the
        /// value for an unknown name is dropped. The value is converted to the registered type with
        /// the invariant culture, so "3.5" becomes 3.5 for a double, while text that won't convert,
        /// such as "abc" for an int, throws.
        /// </summary>
        private static void SetDataValue(ExtendedData data, string name, string displayName, string value, bool create)
        {
            if (create && !data.PropertySet.ContainsKey(name))
            {
                data.PropertySet.RegisterProperty(name, displayName, typeof(string), string.Empty);
            }

            if (data.PropertySet.ContainsKey(name))
            {
                data.SetValue(name, Convert.ChangeType(value, data.PropertySet[name].Type, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Only direct SimpleData children with a non-empty name are read, and any property created
        /// here gets an empty display name.
        /// </summary>
        private static void SetSimpleData(ExtendedData data, XElement element, bool create)
        {
            for (var node = element.FirstNode; node != null; node = node.NextNode)
            {
                XElement simpleData = node as XElement;
                if (simpleData != null && simpleData.NodeType == XmlNodeType.Element && simpleData.Name.LocalName == "SimpleData")
                {
                    XAttribute attribute = simpleData.Attribute("name");
                    if (attribute != null)
                    {
                        string name = attribute.Value;
                        if (!string.IsNullOrEmpty(name))
                        {
                            string value = simpleData.Value;
                            SetDataValue(data, name, string.Empty, value, create);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CheckPropertySetDuplicate calls this only when both sets have the same field names, so
        /// every key of the shared set can be read from data.
        /// </summary>
        private static ExtendedData DuplicatePropertySet(ExtendedPropertySet extendedPropertySet, ExtendedData data)
        {
            ExtendedData dataSchemaCopy = new ExtendedData(extendedPropertySet);
            foreach (var key in dataSchemaCopy.PropertySet.Keys)
            {
                dataSchemaCopy.SetValue(key, data.GetValue(key));
            }

            return dataSchemaCopy;
        }

        /// <summary>
        /// Only the field's first child node is checked for displayName; otherwise the display name
        /// is the field name.
        /// </summary>
        private static void RegisterProperty(ExtendedPropertySet propertySet, XElement element, string name)
        {
            Type type = GetFieldType(element);
            string displayName = name;
            XElement displayNameElement = element.FirstNode as XElement;
            if (displayNameElement != null && displayNameElement.NodeType == XmlNodeType.Element && displayNameElement.Name.LocalName == "displayName")
            {
                displayName = displayNameElement.Value;
            }

            object value = GetDefaultValue(type);
            propertySet.RegisterProperty(name, displayName, type, value);
        }

        private ExtendedData CreateIfEmpty(ExtendedData data)
        {
            if (data == null)
            {
                if (this.defaultPropertySet != null)
                {
                    data = new ExtendedData(this.defaultPropertySet);
                }
                else
                {
                    data = new ExtendedData(ShapeReaderHelper.CreateExtendedPropertySet());
                }
            }

            return data;
        }

        /// <summary>
        /// Example: fields pop, name and area give the key "area,name,pop". If that key is already
        /// stored, the values move onto the stored set, so placemarks with equal fields share one
        /// set; otherwise this data's set is stored for later placemarks. Placemark.Name and
        /// Placemark.Description are part of the key when they were set first.
        /// </summary>
        private ExtendedData CheckPropertySetDuplicate(ExtendedData data)
        {
            lock (this.synchronizationRoot)
            {
                var fieldNames = new List<string>(data.PropertySet.Keys);
                fieldNames.Sort();
                var key = string.Join(",", fieldNames.ToArray());

                if (this.propertySets.ContainsKey(key))
                {
                    data = DuplicatePropertySet(this.propertySets[key], data);
                }
                else
                {
                    this.propertySets.Add(key, data.PropertySet);
                }
            }

            return data;
        }
        
        /// <summary>
        /// The value child supplies the value and displayName supplies the label, defaulting to the
        /// name and an empty string; when a child appears more than once, the last one wins.
        /// </summary>
        private void SetData(ExtendedData data, XElement element)
        {
            XAttribute attribute = element.Attribute("name");
            if (attribute != null)
            {
                string name = attribute.Value;
                if (!string.IsNullOrEmpty(name))
                {
                    string displayName = name;
                    string value = string.Empty;

                    for (var dataElement = element.FirstNode as XElement; dataElement != null; dataElement = dataElement.NextNode as XElement)
                    {
                        if (dataElement.NodeType == XmlNodeType.Element)
                        {
                            switch (dataElement.Name.LocalName)
                            {
                                case "displayName":
                                    displayName = dataElement.Value;
                                    break;
                                case "value":
                                    value = dataElement.Value;
                                    break;
                            }
                        }
                    }

                    bool create = this.defaultPropertySet == null;
                    SetDataValue(data, name, displayName, value, create);
                }
            }
        }

        /// <summary>
        /// With a default set this returns data itself, and only existing properties are set.
        /// Otherwise it returns a new ExtendedData on the set registered under schemaUrl, which
        /// must match "#" plus the Schema id (for example "#roads"), or on a fresh set whose
        /// properties are created from the SimpleData names. A missing or empty schemaUrl leaves
        /// data as it was.
        /// </summary>
        private ExtendedData SetDataFromShema(ExtendedData data, XElement element)
        {
            ExtendedData dataCopy = data;
            lock (this.synchronizationRoot)
            {
                XAttribute attribute = element.Attribute("schemaUrl");
                if (attribute != null)
                {
                    string schmemaUrl = attribute.Value;
                    bool createProperties = false;
                    if (!string.IsNullOrEmpty(schmemaUrl))
                    {
                        if (this.defaultPropertySet == null)
                        {
                            if (this.propertySets.ContainsKey(schmemaUrl))
                            {
                                dataCopy = new ExtendedData(this.propertySets[schmemaUrl]);
                            }
                            else
                            {
                                createProperties = true;
                                dataCopy = new ExtendedData(ShapeReaderHelper.CreateExtendedPropertySet());
                            }

                            // The new object replaces data, so a name and description set earlier
                            // are copied over; with a registered schema, this also adds those two
                            // properties to the schema's shared set.
                            if (data != null)
                            {
                                if (data.PropertySet.ContainsKey(PlacemarkName))
                                {
                                    this.SetPlacemarkName((string)data.GetValue(PlacemarkName), dataCopy);
                                }

                                if (data.PropertySet.ContainsKey(PlacemarkDescription))
                                {
                                    this.SetPlacemarkDescription((string)data.GetValue(PlacemarkDescription), dataCopy);
                                }
                            }
                        }

                        SetSimpleData(dataCopy, element, createProperties);
                    }
                }
            }

            return dataCopy;
        }
    }
}
