namespace Telerik.BlackDragon.Client.UI.Tabs
{
    using System;
    using System.ComponentModel.Composition;
    using CommandModel;

    /// <summary>
    /// Metadata for an exported <see cref="ITab" />.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class TabExportAttribute : InteractableExportAttributeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TabExportAttribute" /> class.
        /// </summary>
        /// <param name="identifier">The tab identifier.</param>
        public TabExportAttribute(string identifier)
            : this(typeof(ITab), identifier)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TabExportAttribute" /> class.
        /// </summary>
        /// <param name="type">The type of the element to export.</param>
        /// <param name="identifier">The tab identifier.</param>
        public TabExportAttribute(Type type, string identifier)
            : base(type, identifier)
        {
        }
    }
}
