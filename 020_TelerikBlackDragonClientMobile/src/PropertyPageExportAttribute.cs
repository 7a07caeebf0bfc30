/*
 * A class-level MEF metadata attribute that passes the IPropertyPageView contract type and a given
 * identifier to its base attribute; its public properties, including ParentIdentifier, become
 * metadata on the export.
 */
using System;
using Telerik.BlackDragon.Client.CommandModel;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Mobile
{
    [AttributeUsage(AttributeTargets.Class)]
    [MetadataAttribute]
    public class PropertyPageExportAttribute : InteractableExportAttributeBase, IHierarchical
    {
        /// <summary>
        /// Gets or sets the parent identifier.
        /// </summary>
        public string ParentIdentifier { get; set; }

        public PropertyPageExportAttribute(string identifier)
            : base(typeof(IPropertyPageView), identifier)
        {
        }
    }
}
