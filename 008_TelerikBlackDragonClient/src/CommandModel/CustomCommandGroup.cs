using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.CommandModel
{
    /// <summary>
    /// A group whose metadata is fixed at construction, used to build groups directly and to copy
    /// imported ones.
    /// </summary>
    public class CustomCommandGroup : CommandGroup
    {
        private readonly string identifier;
        private readonly string text;
        private readonly string toolTip;
        private readonly string imageUri;
        private readonly bool trackUsage;
        private readonly string trackCategory;
        private readonly DefaultCommandBehavior defaultBehavior;
        private readonly InteractionItemVisibilityBehavior visibilityBehavior;
        private readonly IEnumerable<string> parentGroups;
        private readonly IEnumerable<string> itemsAfter;
        private readonly IEnumerable<string> itemsBefore;

        public override string Identifier
        {
            get
            {
                return this.identifier;
            }
        }
        public override string Text
        {
            get
            {
                return this.text;
            }
        }
        public override string ToolTip
        {
            get
            {
                return this.toolTip;
            }
        }
        public override string ImageUri
        {
            get
            {
                return this.imageUri;
            }
        }
        public override bool TrackUsage
        {
            get
            {
                return this.trackUsage;
            }
        }
        public override string TrackCategory
        {
            get
            {
                return this.trackCategory;
            }
        }
        public override DefaultCommandBehavior DefaultBehavior
        {
            get
            {
                return this.defaultBehavior;
            }
        }
        public override InteractionItemVisibilityBehavior VisibilityBehavior
        {
            get
            {
                return this.visibilityBehavior;
            }
        }
        public override IEnumerable<string> ParentGroups
        {
            get
            {
                return this.parentGroups;
            }
        }
        public override IEnumerable<string> ItemsAfter
        {
            get
            {
                return this.itemsAfter;
            }
        }
        public override IEnumerable<string> ItemsBefore
        {
            get
            {
                return this.itemsBefore;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCommandGroup"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="text">The command text.</param>
        /// <param name="toolTip">The command tool tip.</param>
        /// <param name="imageUri">The command image URI.</param>
        /// <param name="trackUsage">A value indicating whether analytics for whether the command is used should be tracked.</param>
        /// <param name="trackCategory">The category under which to group command usage analytics.</param>
        /// <param name="defaultBehavior">The default command behavior for state the command brings the application into.</param>
        /// <param name="visibilityBehavior">The visibility behavior.</param>
        /// <param name="parentGroups">The parent groups. If null, an empty enumeration is used.</param>
        /// <param name="itemsAfter">The items that should come before the command. If null, an empty enumeration is used.</param>
        /// <param name="itemsBefore">The items that should come after the command. If null, an empty enumeration is used.</param>
        public CustomCommandGroup(string identifier, string text = null, string toolTip = null, string imageUri = null, bool trackUsage = false, string trackCategory = null, DefaultCommandBehavior defaultBehavior = DefaultCommandBehavior.None, InteractionItemVisibilityBehavior visibilityBehavior = InteractionItemVisibilityBehavior.Visible, IEnumerable<string> parentGroups = null, IEnumerable<string> itemsAfter = null, IEnumerable<string> itemsBefore = null)
        {
            this.identifier = identifier;
            this.text = text;
            this.toolTip = toolTip;
            this.imageUri = imageUri;
            this.trackUsage = trackUsage;
            this.trackCategory = trackCategory;
            this.defaultBehavior = defaultBehavior;
            this.visibilityBehavior = visibilityBehavior;
            // Null becomes empty so the ordering and grouping members never return null.
            this.parentGroups = parentGroups ?? Enumerable.Empty<string>();
            this.itemsAfter = itemsAfter ?? Enumerable.Empty<string>();
            this.itemsBefore = itemsBefore ?? Enumerable.Empty<string>();
        }

        /// <summary>
        /// Creates a group from an existing one and copies its children.
        /// </summary>
        /// <param name="group">The group from which to copy.</param>
        public static CustomCommandGroup CopyFrom(CommandGroup group)
        {
            // The ordering sequences are shared with the source, not copied.
            var customGroup = new CustomCommandGroup(group.Identifier, group.Text, group.ToolTip, group.ImageUri, group.TrackUsage, group.TrackCategory, group.DefaultBehavior, group.VisibilityBehavior, group.ParentGroups, group.ItemsAfter, group.ItemsBefore);

            foreach (var item in group.Children)
            {
                var commandGroupChild = item as CommandGroup;
                if (commandGroupChild != null)
                {
                    // Child groups are copied recursively; a group that contained itself would
                    // recurse without end.
                    commandGroupChild = CustomCommandGroup.CopyFrom(commandGroupChild);
                    customGroup.AddItem(commandGroupChild);
                }
                else
                {
                    // Commands are shared by reference, so their state and events still belong to
                    // the original instances.
                    customGroup.AddItem(item);
                }
            }

            return customGroup;
        }
    }
}
