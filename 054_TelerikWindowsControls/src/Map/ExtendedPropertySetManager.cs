/*
 * Builds ExtendedData for map placemarks from XML extended-data elements. The constructor turns
 * each schema element that has an id into a property set stored under "#id", with one property for
 * each named SimpleField. CreateExtendedData walks a placemark's children: Data elements write
 * single values, and SchemaData elements can swap the data object for one built on the referenced
 * schema's set. When no default set is supplied, names are registered as strings as they appear.
 * Finished data objects are then moved onto a cached set with the same sorted names, so matching
 * layouts share one ExtendedPropertySet.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    using System.Xml.Linq;

    internal class ExtendedPropertySetManager
    {
        private const string PlacemarkName = "Placemark.Name";
        private const string PlacemarkDescription = "Placemark.Description";

        /// <summary>
        /// When set, data objects are built on this set, and Data and SimpleData values only fill
        /// names it already has. The placemark name and description are still registered into it.
        /// </summary>
        private ExtendedPropertySet defaultPropertySet;
        private DataTemplate pointTemplate;
        /// <summary>
        /// Holds two kinds of keys: "#id" for declared schemas, and comma-joined sorted property
        /// names used to share sets between data objects.
        /// </summary>
        private Dictionary<string, ExtendedPropertySet> propertySets = new Dictionary<string, ExtendedPropertySet>();

        internal ExtendedPropertySetManager(ExtendedPropertySet propertySet, List<XElement> schemas, DataTemplate pointTemplate)
        {
            this.defaultPropertySet = propertySet;
            this.pointTemplate = pointTemplate;

            if (schemas != null)
            {
                foreach (XElement element in schemas)
                {
                    XAttribute idAttribute = element.Attribute("id");
                    if (idAttribute != null)
                    {
                        string id = idAttribute.Value;
                        if (!string.IsNullOrEmpty(id))
                        {
                            // The parameter is reused as a fresh set for each schema; the default
                            // was already stored above. A repeated id makes Add throw
                            // ArgumentException.
                            propertySet = ShapeReaderHelper.CreateExtendedPropertySet();
                            // Lookups use the raw schemaUrl value, so id "town" is found only by
                            // schemaUrl "#town".
                            this.propertySets.Add("#" + id, propertySet);
                            for (XNode node = element.FirstNode; node != null; node = node.NextNode)
                            {
                                XElement element1 = node as XElement;
                                if (element1 != null && element1.NodeType == XmlNodeType.Element && element1.Name.LocalName == "SimpleField")
                                {
                                    idAttribute = element1.Attribute("name");
                                    if (idAttribute != null)
                                    {
                                        string name = idAttribute.Value;
                                        if (!string.IsNullOrEmpty(name))
                                        {
                                            // A field name repeated within one schema makes the
                                            // set's Add throw.
                                            RegisterProperty(propertySet, element1, name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        internal FrameworkElement GetPointObject(Location location)
        {
            FrameworkElement map = ShapeReaderHelper.CreatePoint(location, pointTemplate);
            return map;
        }

        internal ExtendedData SetPlacemarkName(string value, ExtendedData data)
        {
            data = this.CreateIfEmpty(data); 
            // With create true, the string property is registered in whatever set the data uses,
            // including a shared default or schema set. Every later data object on that set then
            // carries it too, and objects built earlier return null for it.
            SetDataValue(data, PlacemarkName, "Name", value, true);
            return data;
        }

        internal ExtendedData SetPlacemarkDescription(string value, ExtendedData data)
        {
            data = this.CreateIfEmpty(data);
            SetDataValue(data, PlacemarkDescription, "Description", value, true);
            return data;
        }

        internal ExtendedData CreateExtendedData(XElement element, ExtendedData data)
        {
            data = this.CreateIfEmpty(data);
            for (XNode node = element.FirstNode; node != null; node = node.NextNode)
            {
                element = node as XElement;
                if (element != null && element.NodeType == XmlNodeType.Element)
                {
                    switch (element.Name.LocalName)
                    {
                        case "Data":
                            SetData(data, element);
                            break;

                        case "SchemaData":
                            // The returned object can differ from data. Later Data elements write
                            // to the new object, and earlier values other than the placemark name
                            // and description are not carried over.
                            data = SetDataFromShema(data, element);
                            break;
                    }
                }
            }

            // Only sets grown on the fly need sharing; with a default set every object already
            // uses the same set.
            if (this.defaultPropertySet == null)
            {
                data = this.CheckPropertySetDuplicate(data);
            }

            return data;
        }

        /// <summary>
        /// Reads the type attribute; a missing, empty or unrecognized name, for example "long",
        /// falls back to string.
        /// </summary>
        private static Type GetFieldType(XElement element)
        {
            Type type = typeof(string);
            XAttribute typeAttribute = element.Attribute("type");
            string typeString = "string";
            if (typeAttribute != null && !string.IsNullOrEmpty(typeAttribute.Value))
            {
                typeString = typeAttribute.Value;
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

        private static object GetDefaultValue(Type type)
        {
            // string, and any type not listed below, defaults to the empty string.
            object value = string.Empty;
            if (type == typeof(int) || type == typeof(short) || type == typeof(ushort) || type == typeof(float) || type == typeof(double))
            {
                // ChangeType turns the boxed Int32 0 into the exact target type, e.g. 0.0 as
                // Double, so ExtendedProperty's type check on the default passes; a boxed Int32
                // would be rejected for a double property.
                value = Convert.ChangeType(0, type, CultureInfo.InvariantCulture);
            }
            else if (type == typeof(bool))
            {
                value = false;
            }

            return value;
        }

        private static void SetDataValue(ExtendedData data, string name, string displayName, string value, bool create)
        {
            if (create)
            {
                if (!data.PropertySet.ContainsKey(name))
                {
                    // New names get type string with an empty default, so a property registered
                    // here always accepts the raw text.
                    data.PropertySet.RegisterProperty(name, displayName, typeof(string), string.Empty);
                }
            }

            if (data.PropertySet.ContainsKey(name))
            {
                // The invariant culture parses the XML text, so "3.5" becomes 3.5 for a double
                // property whatever the UI culture. Text that does not parse as the registered
                // type makes ChangeType throw FormatException. If create is false and the name is
                // not registered, the value is dropped.
                data.SetValue(name, Convert.ChangeType(value, data.PropertySet[name].Type, CultureInfo.InvariantCulture));
            }
        }

        private static void SetSimpleData(ExtendedData data, XElement element, bool create)
        {
            for (XNode node = element.FirstNode; node != null; node = node.NextNode)
            {
                XElement element1 = node as XElement;
                if (element1 != null && element1.NodeType == XmlNodeType.Element && element1.Name.LocalName == "SimpleData")
                {
                    XAttribute nameAttribute = element1.Attribute("name");
                    if (nameAttribute != null)
                    {
                        string name = nameAttribute.Value;
                        if (!string.IsNullOrEmpty(name))
                        {
                            string value = element1.Value;
                            // SimpleData carries no display name, so a property created here gets
                            // an empty one.
                            SetDataValue(data, name, string.Empty, value, create);
                        }
                    }
                }
            }
        }

        private static ExtendedData DuplicatePropertySet(ExtendedPropertySet extendedPropertySet, ExtendedData data)
        {
            // Built on the cached set, then each of its keys is copied from the old object. The
            // keys line up because the caller matched on the same sorted name list.
            ExtendedData duplicatedData = new ExtendedData(extendedPropertySet);
            foreach (string key in duplicatedData.PropertySet.Keys)
            {
                duplicatedData.SetValue(key, data.GetValue(key));
            }

            return duplicatedData;
        }

        private static void RegisterProperty(ExtendedPropertySet propertySet, XElement element, string name)
        {
            Type fieldType = GetFieldType(element);
            string displayName = name;
            // Only a displayName element that is the field's first child is used; otherwise the
            // display name stays the field name.
            XElement element1 = element.FirstNode as XElement;
            if (element1 != null && element1.NodeType == XmlNodeType.Element && element1.Name.LocalName == "displayName")
            {
                displayName = element1.Value;
            }

            object defaultValue = GetDefaultValue(fieldType);
            propertySet.RegisterProperty(name, displayName, fieldType, defaultValue);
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
                    // Without a default set, each new data object gets its own fresh set, which
                    // later registrations grow.
                    data = new ExtendedData(ShapeReaderHelper.CreateExtendedPropertySet());
                }
            }

            return data;
        }

        private ExtendedData CheckPropertySetDuplicate(ExtendedData data)
        {
            List<string> propertiesKeys = new List<string>(data.PropertySet.Keys);
            propertiesKeys.Sort();
            // e.g. the names Population, Area and Placemark.Name give the key
            // "Area,Placemark.Name,Population", so the order in which they were registered does
            // not matter.
            string extendedPropertySetKeys = string.Join(",", propertiesKeys.ToArray());

            if (this.propertySets.ContainsKey(extendedPropertySetKeys))
            {
                data = DuplicatePropertySet(this.propertySets[extendedPropertySetKeys], data);
            }
            else
            {
                // The first layout seen becomes the shared set for every later data object with
                // the same names.
                this.propertySets.Add(extendedPropertySetKeys, data.PropertySet);
            }

            return data;
        }

        private void SetData(ExtendedData data, XElement element)
        {
            XAttribute nameAttribute = element.Attribute("name");
            if (nameAttribute != null)
            {
                string name = nameAttribute.Value;
                if (!string.IsNullOrEmpty(name))
                {
                    string displayName = name;
                    // A Data element without a value child stores the empty string.
                    string value = string.Empty;
                    XElement element1;
                    for (element1 = element.FirstNode as XElement; element1 != null; element1 = element1.NextNode as XElement)
                    {
                        if (element1.NodeType == XmlNodeType.Element)
                        {
                            switch (element1.Name.LocalName)
                            {
                                case "displayName":
                                    displayName = element1.Value;
                                    break;

                                case "value":
                                    value = element1.Value;
                                    break;
                            }
                        }
                    }

                    // With a default set, names it lacks are ignored rather than registered.
                    bool create = this.defaultPropertySet == null;
                    SetDataValue(data, name, displayName, value, create);
                }
            }
        }

        private ExtendedData SetDataFromShema(ExtendedData data, XElement element)
        {
            ExtendedData extendedData = data;
            XAttribute urlAttribute = element.Attribute("schemaUrl");
            if (urlAttribute != null)
            {
                string id = urlAttribute.Value;
                bool create = false;
                if (!string.IsNullOrEmpty(id))
                {
                    if (this.defaultPropertySet == null)
                    {
                        if (this.propertySets.ContainsKey(id))
                        {
                            // A declared schema gives a new object on its set. create stays false,
                            // so only fields the schema declares are filled from SimpleData.
                            extendedData = new ExtendedData(this.propertySets[id]);
                        }
                        else
                        {
                            create = true;
                            // For an unknown schema URL, start from an empty set and register
                            // every SimpleData name as a string.
                            extendedData = new ExtendedData(ShapeReaderHelper.CreateExtendedPropertySet());
                        }

                        if (data != null)
                        {
                            if (data.PropertySet.ContainsKey(PlacemarkName))
                            {
                                // The name and description already on the incoming data are copied
                                // across, which also registers them into the schema's set if it
                                // lacks them.
                                this.SetPlacemarkName((string)data.GetValue(PlacemarkName), extendedData);
                            }
                            if (data.PropertySet.ContainsKey(PlacemarkDescription))
                            {
                                this.SetPlacemarkDescription((string)data.GetValue(PlacemarkDescription), extendedData);
                            }
                        }
                    }

                    // With a default set, extendedData is still the incoming object, and only
                    // names that set already has are filled.
                    SetSimpleData(extendedData, element, create);
                }
            }

            return extendedData;
        }
    }
}
