/*
 * Describes how items of one type, matched by the short name of their runtime type, are shown in a
 * tree map. Paths, formats and templates are dependency properties, and changing any of them
 * rebuilds a list of select descriptors that project each matching item into the data the tree map
 * reads. Changing the target type name also stamps the mappings, layout strategy and style mapping
 * with a node marker for that name. Notifications go out as PropertyChanged: for SelectDescriptors
 * after each rebuild, and for ItemTemplate when that template changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    ///     Represents a typed definition that describes a class type - mapping, 
    ///     layout, template, style, etc.
    /// </summary>
    public class TreeMapTypeDefinitionBase : DefinitionBase
    {
        /// <summary>
        /// Names sent in PropertyChanged notifications: ItemTemplate after the template changes,
        /// and SelectDescriptors after each rebuild of the descriptor list.
        /// </summary>
        internal const string ItemTemplatePropertyName = "ItemTemplate";
        internal const string SelectDescriptorsPropertyName = "SelectDescriptors";
        /// <summary>
        /// Created once and afterwards only cleared and refilled, so SelectDescriptors hands out
        /// the same list instance for the object's lifetime. The field initializer runs before the
        /// constructor body, so the list exists when the constructor's assignment triggers the
        /// first rebuild.
        /// </summary>
        private List<ISelectDescriptor> selectDescriptors = new List<ISelectDescriptor>();

        /// <summary>
        ///     Initializes a new instance of the TreeMapTypeDefinitionBase class.
        /// </summary>
        public TreeMapTypeDefinitionBase()
        {
            // TargetTypeName defaults to null in its metadata, so this assignment is a change that
            // runs OnTargetTypeNameChanged, giving every new definition its initial descriptors
            // and markers. An empty name makes the descriptors eligible for items of any type in
            // HierarchicalDataCollectionView.
            this.TargetTypeName = string.Empty;
        }

        #region Properties

        /// <summary>
        ///     Gets or sets the name of the target type.
        /// </summary>
        [Description("Gets or sets the name of the target type.")]
        public string TargetTypeName
        {
            get
            {
                return (string)this.GetValue(TargetTypeNameProperty);
            }
            set
            {
                // Setting a new value runs OnTargetTypeNameChanged, which redoes the markers and
                // the descriptors; setting the same value runs nothing.
                this.SetValue(TargetTypeNameProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the value path.
        /// </summary>
        [Description("Gets or sets the value path.")]
        public string ValuePath
        {
            get
            {
                return (string)this.GetValue(ValuePathProperty);
            }
            set
            {
                // A change rebuilds the descriptors. The path string itself, not the value it
                // points to, is projected as ValuePath, and HierarchicalData.Value later uses it
                // to read from the data item.
                this.SetValue(ValuePathProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the children path.
        /// </summary>
        [Description("Gets or sets the children path.")]
        public string ChildrenPath
        {
            get
            {
                return (string)this.GetValue(ChildrenPathProperty);
            }
            set
            {
                // When the path is non-empty, a children descriptor is added first; an empty or
                // null path drops it, so the item has no projected Children.
                this.SetValue(ChildrenPathProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the label path.
        /// </summary>
        [Description("Gets or sets the label path.")]
        public string LabelPath
        {
            get
            {
                return (string)this.GetValue(LabelPathProperty);
            }
            set
            {
                this.SetValue(LabelPathProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the label format.
        /// </summary>
        [Description("Gets or sets the label format.")]
        public string LabelFormat
        {
            get
            {
                return (string)this.GetValue(LabelFormatProperty);
            }
            set
            {
                // LabelFormat and the tool tip properties default to null, while the three paths
                // default to an empty string; ConfigureSelectDescriptors uses
                // string.IsNullOrEmpty, so both count as unset.
                this.SetValue(LabelFormatProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the tool tip path.
        /// </summary>
        [Description("Gets or sets the tool tip path.")]
        public string ToolTipPath
        {
            get
            {
                return (string)this.GetValue(ToolTipPathProperty);
            }
            set
            {
                this.SetValue(ToolTipPathProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the tool tip format.
        /// </summary>
        [Description("Gets or sets the tool tip format.")]
        public string ToolTipFormat
        {
            get
            {
                return (string)this.GetValue(ToolTipFormatProperty);
            }
            set
            {
                this.SetValue(ToolTipFormatProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the item template.
        /// </summary>
        [Description("Gets or sets the item template.")]
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ItemTemplateProperty);
            }
            set
            {
                this.SetValue(ItemTemplateProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the tool tip template.
        /// </summary>
        [Description("Gets or sets the tool tip template.")]
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ToolTipTemplateProperty);
            }
            set
            {
                // Changing this template rebuilds the descriptors, which carry it as a constant
                // ToolTipTemplate member.
                this.SetValue(ToolTipTemplateProperty, value);
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        ///     Gets the select descriptors.
        /// </summary>
        internal List<ISelectDescriptor> SelectDescriptors
        {
            get
            {
                // Exposes the live list rather than a copy: callers holding it see each Clear and
                // refill in place.
                return this.selectDescriptors;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Get description to use for the object.
        /// </summary>
        /// <returns>Description to use for the object.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper", Justification = "XAML names are available only in Latin.")]
        public override string ToString()
        {
            // Uses the target type name as the display text; with the default empty name, the text
            // is empty.
            return this.TargetTypeName;
        }

        #endregion

        #region Protected methods

        /// <summary>
        ///     Configures the mappings.
        /// </summary>
        protected override void ConfigureMappings()
        {
            // This also runs from the constructor's first TargetTypeName assignment, so a null
            // collection is skipped rather than dereferenced.
            if (this.Mappings == null)
            {
                return;
            }

            foreach (ObjectMappingBase mapping in this.Mappings)
            {
                // Each mapping gets a new NodeMarker carrying the current type name, which
                // replaces whatever marker it had.
                mapping.Marker = NodeMarker.CreateNodeItemMarker(this.TargetTypeName);
            }
        }

        /// <summary>
        ///     Configures the style mapping.
        /// </summary>
        protected override void ConfigureStyleMapping()
        {
            if (this.StyleMapping == null)
            {
                return;
            }

            // Same marking as for the mappings, applied to the single style mapping.
            this.StyleMapping.Marker = NodeMarker.CreateNodeItemMarker(this.TargetTypeName);
        }

        /// <summary>
        ///     Configures the layout strategy.
        /// </summary>
        protected override void ConfigureLayoutStrategy()
        {
            if (this.LayoutStrategy == null)
            {
                return;
            }

            // The layout strategy is marked the same way, so all three kinds of object carry the
            // definition's current type name.
            this.LayoutStrategy.Marker = NodeMarker.CreateNodeItemMarker(this.TargetTypeName);
        }

        #endregion

        #region Callbacks

        /// <summary>
        ///     Called whenever the type name target is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private static void OnTargetTypeNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast is expected to succeed, since these callbacks are registered only by
            // this class's dependency properties.
            TreeMapTypeDefinitionBase definition = sender as TreeMapTypeDefinitionBase;
            // A new type name invalidates both the markers and the TypeName stored on every
            // descriptor, so everything is redone; the other properties only touch the
            // descriptors.
            definition.ConfigureMappings();
            definition.ConfigureLayoutStrategy();
            definition.ConfigureStyleMapping();
            definition.ConfigureSelectDescriptors();
        }

        /// <summary>
        ///     Called whenever the item template associated with the TreeMapTypeDefinitionBase is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private static void OnItemTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TreeMapTypeDefinitionBase definition = sender as TreeMapTypeDefinitionBase;
            // Unlike ToolTipTemplate, the item template is never projected into the descriptors; a
            // change only raises PropertyChanged for ItemTemplate.
            definition.OnPropertyChanged(new PropertyChangedEventArgs(ItemTemplatePropertyName));
        }

        /// <summary>
        ///     Called whenever a property, which effects the selection of relevant content, changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event data.</param>
        private static void OnSelectDescriptorsDependentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TreeMapTypeDefinitionBase definition = sender as TreeMapTypeDefinitionBase;
            // Shared by the seven path, format and tool tip template properties; any of them
            // rebuilds the whole list rather than patching one descriptor.
            definition.ConfigureSelectDescriptors();
        }
        
        #endregion

        #region Implementation

        /// <summary>
        /// Rebuilds the list in a fixed order: Children, DataItem, then constant descriptors for
        /// ValuePath, LabelPath, ToolTipPath, LabelFormat, ToolTipFormat and ToolTipTemplate, each
        /// skipped when unset. Every descriptor carries TargetTypeName as its TypeName, so
        /// HierarchicalDataCollectionView applies them only to items whose runtime type's short
        /// name equals it, or to all items when it is empty. Example: TargetTypeName "Country" with
        /// ValuePath "Area" projects each Country item with its DataItem and ValuePath "Area".
        /// </summary>
        private void ConfigureSelectDescriptors()
        {
            // Clearing first keeps repeated rebuilds from piling up duplicates of each descriptor.
            this.SelectDescriptors.Clear();
            
            if (!string.IsNullOrEmpty(this.ChildrenPath))
            {
                // The hierarchy descriptor projects the collection found at ChildrenPath as the
                // Children member, wrapped in a HierarchicalDataCollectionView, or an empty view
                // when that collection is null.
                this.SelectDescriptors.Add(new HierarchySelectDescriptor()
                {
                    SourceMemberName = this.ChildrenPath,
                    ProjectedMemberName = "Children",
                    TypeName = this.TargetTypeName
                });
            }

            // Added unconditionally, so every projected item has a DataItem member even when no
            // path is set.
            this.SelectDescriptors.Add(new TypedSelectDescriptor()
            {
                ProjectedMemberType = typeof(object),
                SourceMemberName = string.Empty,
                ProjectedMemberName = "DataItem",
                TypeName = this.TargetTypeName
            });

            if (!string.IsNullOrEmpty(this.ValuePath))
            {
                // Constant descriptors copy the configured value itself into the projection;
                // nothing is read from the item here.
                this.SelectDescriptors.Add(new ConstantSelectDescriptor()
                {
                    ConstantValue = this.ValuePath,
                    ProjectedMemberName = "ValuePath",
                    TypeName = this.TargetTypeName
                });
            }

            if (!string.IsNullOrEmpty(this.LabelPath))
            {
                this.SelectDescriptors.Add(new ConstantSelectDescriptor()
                {
                    ConstantValue = this.LabelPath,
                    ProjectedMemberName = "LabelPath",
                    TypeName = this.TargetTypeName
                });
            }

            if (!string.IsNullOrEmpty(this.ToolTipPath))
            {
                this.SelectDescriptors.Add(new ConstantSelectDescriptor()
                {
                    ConstantValue = this.ToolTipPath,
                    ProjectedMemberName = "ToolTipPath",
                    TypeName = this.TargetTypeName
                });
            }

            if (!string.IsNullOrEmpty(this.LabelFormat))
            {
                this.SelectDescriptors.Add(new ConstantSelectDescriptor()
                {
                    ConstantValue = this.LabelFormat,
                    ProjectedMemberName = "LabelFormat",
                    TypeName = this.TargetTypeName
                });
            }

            if (!string.IsNullOrEmpty(this.ToolTipFormat))
            {
                this.SelectDescriptors.Add(new ConstantSelectDescriptor()
                {
                    ConstantValue = this.ToolTipFormat,
                    ProjectedMemberName = "ToolTipFormat",
                    TypeName = this.TargetTypeName
                });
            }

            // Checked against null only, since it is a template rather than a string.
            if (this.ToolTipTemplate != null)
            {
                this.SelectDescriptors.Add(new ConstantSelectDescriptor()
                {
                    ConstantValue = this.ToolTipTemplate,
                    ProjectedMemberName = "ToolTipTemplate",
                    TypeName = this.TargetTypeName
                });
            }
            
            // Raised once the list is complete, so listeners never see a half-built list through
            // this notification.
            this.OnPropertyChanged(new PropertyChangedEventArgs(SelectDescriptorsPropertyName));
        }

        #endregion

        #region Dependency properties

        /// <summary>
        ///     Identifies the TargetTypeName dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetTypeNameProperty =
            DependencyProperty.Register("TargetTypeName", typeof(string), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(OnTargetTypeNameChanged));

        /// <summary>
        ///     Identifies the ValuePath dependency property.
        /// </summary>
        public static readonly DependencyProperty ValuePathProperty =
            DependencyProperty.Register("ValuePath", typeof(string), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(string.Empty, OnSelectDescriptorsDependentPropertyChanged));

        /// <summary>
        ///     Identifies the ChildrenPath dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildrenPathProperty =
            DependencyProperty.Register("ChildrenPath", typeof(string), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(string.Empty, OnSelectDescriptorsDependentPropertyChanged));

        /// <summary>
        ///     Identifies the LabelPath dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelPathProperty =
            DependencyProperty.Register("LabelPath", typeof(string), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(string.Empty, OnSelectDescriptorsDependentPropertyChanged));

        /// <summary>
        ///     Identifies the LabelFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty =
            DependencyProperty.Register("LabelFormat", typeof(string), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(OnSelectDescriptorsDependentPropertyChanged));
        
        /// <summary>
        ///     Identifies the ToolTipPath dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipPathProperty =
            DependencyProperty.Register("ToolTipPath", typeof(string), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(OnSelectDescriptorsDependentPropertyChanged));

        /// <summary>
        ///     Identifies the ToolTipFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipFormatProperty =
            DependencyProperty.Register("ToolTipFormat", typeof(string), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(OnSelectDescriptorsDependentPropertyChanged));

        /// <summary>
        ///     Identifies the ToolTipTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty =
             DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(OnSelectDescriptorsDependentPropertyChanged));

        /// <summary>
        ///     Identifies the ItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(TreeMapTypeDefinitionBase), new PropertyMetadata(OnItemTemplateChanged));


        #endregion
    }
}
