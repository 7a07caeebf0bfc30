/*
 * Base node of the TreeMap data tree, which wraps one data item and reads its label, tooltip and
 * value through member paths. A getter for each pair of runtime item type and path is built once
 * and kept in a static cache shared by all nodes, so the path setters or the DataItem setter must
 * run before a read can find a getter. The node subscribes to its item's PropertyChanged and
 * re-raises changes of the watched members as changes of Label, ToolTip or Value. It also raises
 * its own PropertyChanged when its settings change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the base class for the treemap data that is passed for visualization.
    /// </summary>
    public abstract class TreeMapData : INotifyPropertyChanged
    {
        /// <summary>
        /// Names passed to OnPropertyChanged; each matches a public property name so that bindings
        /// to that property refresh.
        /// </summary>
        internal const string ToolTipPropertyName = "ToolTip";
        internal const string LabelPropertyName = "Label";
        internal const string ValuePropertyName = "Value";
        internal const string ChildrenPropertyName = "Children";
        internal const string DataItemPropertyName = "DataItem";
        internal const string ToolTipPathPropertyName = "ToolTipPath";
        internal const string LabelPathPropertyName = "LabelPath";
        internal const string ToolTipFormatPropertyName = "ToolTipFormat";
        internal const string LabelFormatPropertyName = "LabelFormat";
        internal const string ValuePathPropertyName = "ValuePath";
        internal const string ToolTipTemplatePropertyName = "ToolTipTemplate";
        internal const string ToolTipAvailablePropertyName = "ToolTipAvailable";

        /// <summary>
        /// Shared by every instance of every node type; entries are only added, never removed. Keys
        /// compare the type by reference and the path by string value.
        /// </summary>
        private static Dictionary<TypePathTuple, Func<object, object>> pathFuncCacheDict = new Dictionary<TypePathTuple, Func<object, object>>();

        private object dataItem;
        private IEnumerable children;
        private DataTemplate toolTipTemplate;
        private string toolTipPath;
        private string labelPath;
        private string valuePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeMapData"/> class.
        /// </summary>
        internal TreeMapData()
        {
            // Every node starts with an empty child collection rather than null.
            this.Children = new ObservableItemCollection<TreeMapData>();
        }

        /// <summary>
        /// Occurs when property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the value of this item.
        /// </summary>
        [System.ComponentModel.Description("Gets the value of this item.")]
        public abstract double Value
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the depth of this item in Visual Tree.
        /// </summary>
        [System.ComponentModel.Description("Gets the depth of this item in Visual Tree.")]
        public int Depth
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets a value indicating whether this item has children.
        /// </summary>
        [System.ComponentModel.Description("Gets a value indicating whether this item has children.")]
        public bool HasChildren
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets or sets the item's children.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the item's children.")]
        public virtual IEnumerable Children
        {
            get
            {
                return this.children;
            }

            internal set
            {
                // Reassigning the same reference raises nothing; a new collection first goes
                // through OnChildrenChanged and then raises "Children".
                if (this.children == value)
                {
                    return;
                }

                IEnumerable oldCollection = this.children;
                this.children = value;

                this.OnChildrenChanged(oldCollection, this.children);
                this.OnPropertyChanged(ChildrenPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the data item that is used for visualization of this data item.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the data item that is used for visualization of this data item.")]
        public object DataItem
        {
            get
            {
                return this.dataItem;
            }

            internal set
            {
                // Reassigning the same item does nothing; a new item moves the PropertyChanged
                // subscription and builds getters for the new type through OnDataItemChanged.
                if (this.dataItem == value)
                {
                    return;
                }

                object oldItem = this.dataItem;
                this.dataItem = value;

                this.OnDataItemChanged(oldItem, this.dataItem);
            }
        }

        /// <summary>
        /// Gets the label of this item.
        /// </summary>
        [System.ComponentModel.Description("Gets the label of this item.")]
        public object Label
        {
            get
            {
                // Returns null when there is no item or no path.
                if (this.DataItem == null || this.LabelPath == null)
                {
                    return null;
                }

                // For example, with LabelPath "Name", an item whose Name is "Sales" and
                // LabelFormat "Group: {0}", the label is "Group: Sales".
                var label = this.GetDataItemValue(this.LabelPath);
                label = Format(label, this.LabelFormat);
                return label;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item supports tooltips.
        /// </summary>
        [System.ComponentModel.Description("Gets a value indicating whether this item supports tooltips.")]
        public bool ToolTipAvailable
        {
            get
            {
                // Evaluated on each read, so every read goes through the data item's tooltip
                // member.
                return ToolTip != null;
            }
        }

        /// <summary>
        /// Gets the tool tip of this item.
        /// </summary>
        [System.ComponentModel.Description("Gets the tool tip of this item.")]
        public object ToolTip
        {
            get
            {
                // A tooltip counts as present when either a template or a path is set, but its
                // content is still read from ToolTipPath.
                if (this.DataItem == null || (this.ToolTipTemplate == null && this.ToolTipPath == null))
                {
                    return null;
                }

                var toolTip = this.GetDataItemValue(this.ToolTipPath);
                toolTip = Format(toolTip, this.ToolTipFormat);
                return toolTip;
            }
        }

        /// <summary>
        /// Gets or sets the path of the item tooltip.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the path of the item tooltip.")]
        public string ToolTipPath
        {
            get
            {
                return this.toolTipPath;
            }

            set
            {
                if (this.toolTipPath == value)
                {
                    return;
                }

                // The getter is built before the change is raised, so a binding that re-reads
                // ToolTip finds it in the cache. The notification names "ToolTip" because that is
                // the value that changes.
                this.toolTipPath = value;
                this.CreateTooltipAccessFunc();

                this.OnPropertyChanged(ToolTipPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the data template of the item tooltip.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the data template of the item tooltip.")]
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return this.toolTipTemplate;
            }

            set
            {
                if (this.toolTipTemplate == value)
                {
                    return;
                }

                // Raises only "ToolTipTemplate"; ToolTipAvailable gets no separate notification.
                this.toolTipTemplate = value;
                this.OnPropertyChanged(ToolTipTemplatePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the format of the tooltip of this item
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the format of the tooltip of this item")]
        public string ToolTipFormat { get; set; }

        /// <summary>
        /// Gets or sets the path of the item label.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the path of the item label.")]
        public string LabelPath
        {
            get
            {
                return this.labelPath;
            }

            set
            {
                if (this.labelPath == value)
                {
                    return;
                }

                this.labelPath = value;
                // Same order as for the tooltip path: cache the getter, then notify "Label".
                this.CreateLabelAccessFunc();

                this.OnPropertyChanged(LabelPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the format of the label of this item
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the format of the label of this item")]
        public string LabelFormat { get; set; }

        /// <summary>
        /// Gets or sets the path of the item value.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the path of the item value.")]
        public virtual string ValuePath
        {
            get
            {
                return this.valuePath;
            }

            set
            {
                if (this.valuePath == value)
                {
                    return;
                }

                this.valuePath = value;
                // Caches the getter, then notifies "Value", since that is the property whose
                // result depends on the path.
                this.CreateValueAccessFunc();

                this.OnPropertyChanged(ValuePropertyName);
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            var childrenCount = this.Children != null ? this.Children.Count() : 0;
            return string.Format("TreeMapData Value: {0}; ChildrenCount: {1}; Depth: {2}", this.Value, childrenCount, this.Depth);
        }

        internal virtual IList<TreeMapData> GetChildrenIntern()
        {
            // Returns null when Children is not an IList<TreeMapData>; GroupData uses this list to
            // add and remove child nodes.
            return this.Children as IList<TreeMapData>;
        }

        /// <summary>
        /// DataItem must not be null. The lookup uses the item's runtime type, so items of
        /// different types under the same path use separate getters. When no getter has been
        /// cached, the result is null and no exception is thrown.
        /// </summary>
        internal object GetDataItemValue(string path)
        {
            TypePathTuple tuple = new TypePathTuple(this.DataItem.GetType(), path);
            if (!pathFuncCacheDict.ContainsKey(tuple))
            {
                return null;
            }

            Func<object, object> accessFunc = pathFuncCacheDict[tuple];
            return accessFunc(this.DataItem);
        }

        /// <summary>
        /// Skips when there is no item; otherwise it builds a getter for the pair of item type and
        /// LabelPath only the first time, and later nodes with the same type and path reuse it.
        /// </summary>
        internal virtual void CreateLabelAccessFunc()
        {
            if (this.DataItem == null)
            {
                return;
            }

            TypePathTuple tuple = new TypePathTuple(this.DataItem.GetType(), this.LabelPath);
            if (!pathFuncCacheDict.ContainsKey(tuple))
            {
                var accessFunc = DataHelper.CreateExpressionGetter(this.DataItem.GetType(), this.LabelPath);
                pathFuncCacheDict.Add(tuple, accessFunc);
            }
        }

        /// <summary>
        /// Same caching rule as for the label, keyed on ToolTipPath.
        /// </summary>
        internal virtual void CreateTooltipAccessFunc()
        {
            if (this.DataItem == null)
            {
                return;
            }

            TypePathTuple tuple = new TypePathTuple(this.DataItem.GetType(), this.ToolTipPath);
            if (!pathFuncCacheDict.ContainsKey(tuple))
            {
                var accessFunc = DataHelper.CreateExpressionGetter(this.DataItem.GetType(), this.ToolTipPath);
                pathFuncCacheDict.Add(tuple, accessFunc);
            }
        }

        /// <summary>
        /// Same caching rule as for the label, keyed on ValuePath; GroupData's Value getter depends
        /// on this entry for leaf nodes.
        /// </summary>
        internal virtual void CreateValueAccessFunc()
        {
            if (this.DataItem == null)
            {
                return;
            }

            TypePathTuple tuple = new TypePathTuple(this.DataItem.GetType(), this.ValuePath);
            if (!pathFuncCacheDict.ContainsKey(tuple))
            {
                var accessFunc = DataHelper.CreateExpressionGetter(this.DataItem.GetType(), this.ValuePath);
                pathFuncCacheDict.Add(tuple, accessFunc);
            }
        }

        /// <summary>
        /// Handles changes of the Children property.
        /// </summary>
        /// <param name="oldCollection">The old collection.</param>
        /// <param name="newCollection">The new collection.</param>
        protected virtual void OnChildrenChanged(IEnumerable oldCollection, IEnumerable newCollection)
        {
        }

        /// <summary>
        /// Handles changes in the DataItem.
        /// </summary>
        /// <param name="oldDataItem">The old data item.</param>
        /// <param name="newDataItem">The new data item.</param>
        protected virtual void OnDataItemChanged(object oldDataItem, object newDataItem)
        {
            // The old item is unsubscribed before the new one is subscribed, so a node follows
            // only its current item.
            if (oldDataItem is INotifyPropertyChanged)
            {
                (oldDataItem as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(this.OnDataItemPropertyChanged);
            }

            if (newDataItem is INotifyPropertyChanged)
            {
                (newDataItem as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(this.OnDataItemPropertyChanged);
            }

            // Getters are built again because the cache key includes the new item's runtime type.
            this.CreateLabelAccessFunc();
            this.CreateTooltipAccessFunc();
            this.CreateValueAccessFunc();
        }

        /// <summary>
        /// Handles property changes of the data item.
        /// </summary>
        /// <param name="sender">The data item.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps a source member to the node property; for example, with ValuePath "Amount", a
            // change of Amount raises "Value". Paths are checked in the order tooltip, label,
            // value, so when two paths name the same member only the first match is raised.
            if (e.PropertyName == this.ToolTipPath)
            {
                this.OnPropertyChanged(ToolTipPropertyName);
            }
            else if (e.PropertyName == this.LabelPath)
            {
                this.OnPropertyChanged(LabelPropertyName);
            }
            else if (e.PropertyName == this.ValuePath)
            {
                this.OnPropertyChanged(ValuePropertyName);
            }
        }

        /// <summary>
        /// Handles if a property is changed.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static object Format(object objectToFormat, string textFormat)
        {
            // Null values and empty formats pass through unchanged, so the result need not be a
            // string. Otherwise String.Format uses the current culture; for example, "{0:N1}"
            // applied to 3.14 gives "3.1".
            if (objectToFormat != null && !String.IsNullOrEmpty(textFormat))
            {
                objectToFormat = String.Format(textFormat, objectToFormat);
            }

            return objectToFormat;
        }

        /// <summary>
        /// Key type for the getter cache, giving value equality on the pair of type and path.
        /// </summary>
        private struct TypePathTuple
        {
            private Type type;
            private string path;

            public TypePathTuple(Type type, string path)
            {
                this.type = type;
                this.path = path;
            }

            public Type Type
            {
                get
                {
                    return this.type;
                }
            }

            public string Path
            {
                get
                {
                    return this.path;
                }
            }

            public static bool operator ==(TypePathTuple tuple1, TypePathTuple tuple2)
            {
                // Compares Type by reference and Path by string value; two null paths count as
                // equal.
                return tuple1.Type == tuple2.Type && tuple1.Path == tuple2.Path;
            }

            public static bool operator !=(TypePathTuple tuple1, TypePathTuple tuple2)
            {
                return !(tuple1 == tuple2);
            }

            public override bool Equals(object obj)
            {
                return (obj is TypePathTuple) && this == ((TypePathTuple)obj);
            }

            public override int GetHashCode()
            {
                // Null members hash to 0 and the two hashes are combined with XOR, so a key with a
                // null type and a null path hashes to 0.
                int typeHashCode = (this.Type != null) ? this.Type.GetHashCode() : 0;
                int pathHashCode = (this.Path != null) ? this.Path.GetHashCode() : 0;

                return typeHashCode ^ pathHashCode;
            }
        }
    }
}
