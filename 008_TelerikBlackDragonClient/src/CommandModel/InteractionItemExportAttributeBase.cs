/*
 * Adds parent groups and usage tracking to the export attributes. Parent groups are stored as one
 * Groups string, which attribute syntax can set, and read back as a sequence through
 * Ordering.Parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public abstract class InteractionItemExportAttributeBase : InteractableExportAttributeBase, IInteractionItem
    {
        public string Groups
        {
            get;
            set;
        }
        public bool TrackUsage
        {
            get;
            set;
        }
        public string TrackCategory
        {
            get;
            set;
        }
        public InteractionItemVisibilityBehavior VisibilityBehavior
        {
            get;
            set;
        }
        public IEnumerable<string> ParentGroups
        {
            get
            {
                return Ordering.Parse(this.Groups);
            }
        }

        protected InteractionItemExportAttributeBase(Type type, string identifier)
            : base(type, identifier)
        {
        }
        /// <summary>
        /// Formats the array into Groups and turns on TrackUsage; the shorter constructor leaves
        /// Groups null and TrackUsage false.
        /// </summary>
        protected InteractionItemExportAttributeBase(Type type, string identifier, string[] groups)
            : this(type, identifier)
        {
            this.Groups = Ordering.Format(groups);
            this.TrackUsage = true;
        }
    }
}
