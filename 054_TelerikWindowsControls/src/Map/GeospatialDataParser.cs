/*
 * Turns each item of an enumerable into map shapes by reading one named property as well-known
 * text or well-known binary geometry, and copies the item's other properties into ExtendedData
 * attached to those shapes. ReadData drives the work. The first item fixes the reflected property
 * list, the property set, the index of the geometry property and the parser choice, and then every
 * item goes through CreateExtendedData and AddShape. Errors never reach the caller: they end the
 * read and are left in Error, while ShapeList keeps whatever was built before the failure. When
 * MarkShapes is set, each shape's data also carries the collection's hash code under
 * SourceHashName.
 */
using System;
using System.Collections;
using System.Windows;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Telerik.Windows.Controls.Map
{
    internal class GeospatialDataParser
    {
        /// <summary>
        /// Key of the extended property that stores the source collection's hash code.
        /// SqlGeospatialDataReader uses the same key to find and remove the shapes that came from
        /// its Source.
        /// </summary>
        internal const string SourceHashName = "System.SourceHashCode";
        private IEnumerable collection;
        private string propertyName;
        private PropertyInfo[] propertyInfo;
        private int geospatialPropertyIndex;
        private Collection<int> propertiesIndex;
        private ExtendedPropertySet extendedPropertySet;
        private GeospatialParserBase geospatialParser;
        private ICoordinateConverter coordinateConverter;
        /// <summary>
        /// True when the source is a DataTable or DataRowCollection. Values are then read only for
        /// names that are columns of the row's table and whose value is not DBNull.
        /// </summary>
        private bool dataRowCollectionMode;
        /// <summary>
        /// Hash code of the collection, taken at the start of ReadData and stamped on the shapes
        /// when MarkShapes is set.
        /// </summary>
        private int hashCode;

        internal GeospatialDataParser(IEnumerable dataCollection, string geospatialPropertyName, ExtendedPropertySet propertySet, ICoordinateConverter converter)
        {
            this.collection = dataCollection;
            this.extendedPropertySet = propertySet;
            this.propertyName = geospatialPropertyName;
            this.coordinateConverter = converter;
        }

        /// <summary>
        /// Rebuilt empty on each ReadData call and filled in item order, so an empty collection
        /// gives an empty list and a null Error.
        /// </summary>
        internal List<FrameworkElement> ShapeList { get; private set; }

        internal Exception Error { get; private set; }

        internal DataTemplate PointTemplate { get; set; }

        internal bool MarkShapes { get; set; }

        internal void ReadData()
        {
            ShapeList = new List<FrameworkElement>();
            this.hashCode = this.collection.GetHashCode();
            try
            {
                this.dataRowCollectionMode = this.collection is DataRowCollection || this.collection is DataTable;
                foreach (object item in collection)
                {
                    // Setup runs only for the first item. Later items are read with the first
                    // item's PropertyInfo array, so the items are expected to share that type.
                    if (this.propertyInfo == null)
                    {
                        bool useWkt = this.PrepareDataParameters(item);

                        // A value of -1 means no public property has the geospatial name; the read
                        // ends with an ArgumentException in Error and no shapes.
                        if (this.geospatialPropertyIndex == -1)
                        {
                            this.Error = new ArgumentException("GeospatialPropertyName");
                            return;
                        }

                        // A geometry property of type byte[] selects WkbParser; any other property
                        // type selects WktParser.
                        if (useWkt)
                        {
                            this.geospatialParser = new WktParser(this.coordinateConverter, this.PointTemplate);
                        }
                        else
                        {
                            this.geospatialParser = new WkbParser(this.coordinateConverter, this.PointTemplate);
                        }
                    }

                    this.AddShape(item);

                    // AddShape stores the parser's result in Error, so the first item that fails
                    // stops the loop and the shapes from earlier items are kept.
                    if (this.Error != null)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from reflection or parsing is caught and kept in Error instead of
                // being thrown.
                this.Error = ex;
            }
        }

        /// <summary>
        /// Reflects the item's public instance properties, builds a property set when none was
        /// given, and indexes the properties. With MarkShapes it also adds the int SourceHashName
        /// entry, default 0, to the same set object the constructor received. Returns true when the
        /// geometry should be read as text.
        /// </summary>
        private bool PrepareDataParameters(object obj)
        {
            var type = obj.GetType();
            this.propertyInfo = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);

            if (this.extendedPropertySet == null)
            {
                this.CreatePropertySet();
            }

            bool useWkt = this.CreatePropertiesIndex();

            if (this.MarkShapes && !this.extendedPropertySet.ContainsKey(SourceHashName))
            {
                this.extendedPropertySet.Add(SourceHashName, new ExtendedProperty(SourceHashName, SourceHashName, typeof(int), 0));
            }

            return useWkt;
        }

        /// <summary>
        /// Records the index of the property named propertyName, and the indexes of all properties
        /// whose names are keys in the property set; only those indexed properties are copied into
        /// ExtendedData. Example: with properties Name, Shape and Area, set keys Name and Area, and
        /// propertyName Shape, geospatialPropertyIndex is the position of Shape and propertiesIndex
        /// holds the positions of Name and Area.
        /// </summary>
        private bool CreatePropertiesIndex()
        {
            bool useWkt = false;
            this.geospatialPropertyIndex = -1;
            this.propertiesIndex = new Collection<int>();
            for (int i = 0; i < this.propertyInfo.Length; i++)
            {
                PropertyInfo info = this.propertyInfo[i];
                if (info.Name == this.propertyName)
                {
                    this.geospatialPropertyIndex = i;
                    useWkt = info.PropertyType != typeof(byte[]);
                }

                if (this.extendedPropertySet.ContainsKey(info.Name))
                {
                    this.propertiesIndex.Add(i);
                }
            }

            return useWkt;
        }

        /// <summary>
        /// Starts from the latitude and longitude entries, then adds every property except the
        /// geometry one whose getter takes no parameters, which leaves out indexers. Each entry
        /// takes the property's type and a null default, and a name already present is not added
        /// twice.
        /// </summary>
        private void CreatePropertySet()
        {
            this.extendedPropertySet = ShapeReaderHelper.CreateExtendedPropertySet();

            object value = null;

            foreach (PropertyInfo info in this.propertyInfo)
            {
                if (info.Name != this.propertyName && !this.extendedPropertySet.ContainsKey(info.Name) && info.GetGetMethod().GetParameters().Length == 0)
                {
                    this.extendedPropertySet.Add(info.Name, new ExtendedProperty(info.Name, info.Name, info.PropertyType, value));
                }
            }
        }

        /// <summary>
        /// The extended data is built before parsing, and nothing from this item is added when the
        /// parse fails. The parser appends the item's shapes to a local collection, which receives
        /// the item's data before it joins ShapeList.
        /// </summary>
        private void AddShape(object item)
        {
            var data = this.CreateExtendedData(item);

            Collection<FrameworkElement> collection = new Collection<FrameworkElement>();
            object wktString = null;
            // In DataRow mode, a null row, a missing column or a DBNull value leaves the geometry
            // null, and it is passed to the parser as null.
            if (this.dataRowCollectionMode)
            {
                PropertyInfo info = this.propertyInfo[this.geospatialPropertyIndex];
                DataRow row = item as DataRow;
                if (row != null)
                {
                    if (row.Table.Columns.Contains(info.Name) && row[info.Name] != DBNull.Value)
                    {
                        wktString = info.GetValue(item, null);
                    }
                }
            }
            else
            {
                wktString = this.propertyInfo[this.geospatialPropertyIndex].GetValue(item, null);
            }

            this.Error = this.geospatialParser.Parse(collection, wktString);
            if (this.Error == null)
            {
                if (this.MarkShapes)
                {
                    data.SetValue(SourceHashName, this.hashCode);
                }

                ShapeReaderHelper.SetExtendedData(collection, data);
                ShapeList.AddRange(collection);
            }
        }

        /// <summary>
        /// Fills only the indexed properties, leaving each value null where DataRow mode finds no
        /// usable column. The latitude and longitude entries are written later by SetLocationData.
        /// </summary>
        private ExtendedData CreateExtendedData(object item)
        {
            ExtendedData extendedData = new ExtendedData(this.extendedPropertySet);

            foreach (int index in this.propertiesIndex)
            {
                PropertyInfo info = this.propertyInfo[index];
                object value = null;

                if (this.dataRowCollectionMode)
                {
                    DataRow row = item as DataRow;
                    if (row != null)
                    {
                        if (row.Table.Columns.Contains(info.Name) && row[info.Name] != DBNull.Value)
                        {
                            value = info.GetValue(item, null);
                        }
                    }
                }
                else
                {
                    value = info.GetValue(item, null);
                }

                extendedData.SetValue(info.Name, value);
            }
            return extendedData;
        }
    }
}
