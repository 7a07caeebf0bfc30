/*
 * Describes how a marker is drawn: a required name and foreground and background colors, with
 * overridable defaults for underlining, bold, border and ordering. Subclasses are exported through
 * MEF automatically because the export attribute is inherited. Each definition builds its
 * FormatDefinitionGroup from GroupName, Before and After on first access. By default the group is
 * named after the definition and has no ordering constraints. The extension methods treat a null
 * BorderBrush or BackgroundColor as having no border or background.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Markers
{
    [InheritedExport]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public abstract class FormatDefinition
    {
        private FormatDefinitionGroup formatDefinitionGroup;

        public abstract string Name { get; }

        public virtual bool IsUnderlining
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsBold
        {
            get
            {
                return false;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                return this.Name;
            }
        }
        
        public virtual string BorderBrush
        {
            get
            {
                return null;
            }
        }

        public virtual int BorderThickness
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Built lazily on the first read and cached, so GroupName, Before and After are read only
        /// once; overrides whose values change later have no effect on the cached group.
        /// </summary>
        public FormatDefinitionGroup Group
        {
            get
            {
                if (this.formatDefinitionGroup == null)
                {
                    this.formatDefinitionGroup = new FormatDefinitionGroup(this.GroupName, this.Before, this.After);
                }

                return this.formatDefinitionGroup;
            }
        }

        public virtual string GroupName
        {
            get
            {
                return this.Name;
            }
        }

        public virtual string Before
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string After
        {
            get
            {
                return string.Empty;
            }
        }

        public abstract string ForegroundColor { get; }

        public abstract string BackgroundColor { get; }
    }

    public static class FormatDefinitionExtensions
    {
        public static bool HasBorder(this FormatDefinition definition)
        {
            return definition.BorderBrush != null;
        }

        public static bool HasBackground(this FormatDefinition definition)
        {
            return definition.BackgroundColor != null;
        }
    }
}
