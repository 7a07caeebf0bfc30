using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI.Panes
{
    /// <summary>
    /// MetadataAttribute makes the public properties of derived attributes available as MEF export
    /// metadata. It is abstract, so each pane kind supplies a concrete subclass.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class PaneExportAttribute : InteractableExportAttributeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see href="PaneExportAttribute"/> class.
        /// </summary>
        /// <param name="type">Type of the pane.</param>
        /// <param name="identifier">Identifier of the pane.</param>
        protected PaneExportAttribute(Type type, String identifier)
            : base(type, identifier)
        {

        }
    }
}
