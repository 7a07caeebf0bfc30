using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Provides metadata about a layout instance along with its import/export information.
    /// </summary>
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class LayoutExportAttribute : ExportAttribute, ILayoutMetadata
    {
        private readonly string identifier;
        private readonly bool isDefault;
        private LayoutTransition transition;

        #region ILayoutMetadata Members

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Identifier
        {
            get { return this.identifier; }
        }

        /// <summary>
        /// Gets a value indicating whether this layout is the default one.
        /// </summary>
        /// <value>
        /// <c>true</c> if this layout is the default one; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefault
        {
            get { return this.isDefault; }
        }

        /// <summary>
        /// Gets or sets in which direction the view is transitioning.
        /// </summary>
        public LayoutTransition Transition
        {
            // Transition has a setter, so it can be given as a named argument in the attribute
            // usage; it is otherwise left at the enum default.
            get
            {
                return this.transition;
            }
            set
            {
                this.transition = value;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutExportAttribute"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        public LayoutExportAttribute(string identifier)
            : base(typeof(ILayout))
        {
            this.identifier = identifier;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutExportAttribute"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="isDefault">if set to <c>true</c> [is default].</param>
        public LayoutExportAttribute(string identifier, bool isDefault)
            : this(identifier)
        {
            this.isDefault = isDefault;
        }
    }
}
