using System;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Specifies a group definition base.
    /// </summary>
    public class PivotMapGroupDefinitionBase : DefinitionBase
    {
        /// <summary>
        /// Identifies the <see cref="Member"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MemberProperty = DependencyProperty.Register("Member", typeof(string), typeof(PivotMapGroupDefinitionBase), new PropertyMetadata(new PropertyChangedCallback(OnMemberChanged)));

        private int groupLevel;

        /// <summary>
        /// Initializes a new instance of the <see cref="PivotMapGroupDefinitionBase"/> class.
        /// </summary>
        public PivotMapGroupDefinitionBase()
        {
            // Each definition owns its own descriptor. Member changes are pushed to it by
            // OnMemberChanged.
            this.GroupDescriptor = new GroupDescriptor();
        }

        /// <summary>
        /// Gets or sets the member name which will be used for grouping.
        /// </summary>
        /// <value>The member.</value>
        [System.ComponentModel.Description("Gets or sets the member name which will be used for grouping.")]
        public string Member
        {
            get
            {
                // Reads the same registered property through the derived class name.
                return (string)GetValue(PivotMapGroupDefinition.MemberProperty);
            }

            set
            {
                SetValue(PivotMapGroupDefinition.MemberProperty, value);
            }
        }

        /// <summary>
        /// Gets the group descriptor.
        /// </summary>
        internal GroupDescriptor GroupDescriptor { get; private set; }

        /// <summary>
        /// Gets or sets the group level.
        /// </summary>
        /// <value>The group level.</value>
        internal int GroupLevel
        {
            get
            {
                return this.groupLevel;
            }

            set
            {
                if (this.groupLevel == value)
                {
                    return;
                }

                this.groupLevel = value;
                // Markers are recomputed only when the level actually changes. At the default
                // level 0 nothing is configured until a different level is set.
                this.OnGroupLevelChanged();
            }
        }

        /// <summary>
        /// Returns the member name used for grouping.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> containing the member name.
        /// </returns>
        public override string ToString()
        {
            return this.Member;
        }

        /// <summary>
        /// Configures the GroupMarker for the ObjectMappings.
        /// </summary>
        protected override void ConfigureMappings()
        {
            if (this.Mappings == null)
            {
                return;
            }

            foreach (ObjectMappingBase mapping in this.Mappings)
            {
                // Every mapping is tagged with this definition's level, so it applies only to
                // items at that group level.
                mapping.Marker = GroupMarker.CreateGroupMarker(this.groupLevel);
            }
        }

        /// <summary>
        /// Configures the GroupMarker for the StyleMapping.
        /// </summary>
        protected override void ConfigureStyleMapping()
        {
            if (this.StyleMapping == null)
            {
                return;
            }

            this.StyleMapping.Marker = GroupMarker.CreateGroupMarker(this.groupLevel);
        }

        /// <summary>
        /// Configures the GroupMarker for the LayoutStrategy.
        /// </summary>
        protected override void ConfigureLayoutStrategy()
        {
            if (this.LayoutStrategy == null)
            {
                return;
            }

            this.LayoutStrategy.Marker = GroupMarker.CreateGroupMarker(this.groupLevel);
        }

        private static void OnMemberChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Despite the name, this holds the new member string and may be null.
            var intValue = args.NewValue as string;
            // The callback assumes the sender is a PivotMapGroupDefinitionBase, since the property
            // is registered on that type.
            var groupDefinition = sender as PivotMapGroupDefinitionBase;

            groupDefinition.GroupDescriptor.Member = intValue;
        }

        private void OnGroupLevelChanged()
        {
            // Each Configure method skips its target when it is null, so they can run in any
            // order.
            this.ConfigureMappings();
            this.ConfigureLayoutStrategy();
            this.ConfigureStyleMapping();
        }
    }
}
