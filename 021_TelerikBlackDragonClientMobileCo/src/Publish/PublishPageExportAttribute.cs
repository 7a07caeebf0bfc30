/*
 * Marks a class as an exported wizard page by passing the fixed name "PublishPage", the caller's
 * identifier and, when given, a default flag to the base export attribute.
 */
using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Publish
{
    using Telerik.BlackDragon.Client.UI.Wizard;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class PublishPageExportAttribute : WizardPageExportAttribute
    {
        public PublishPageExportAttribute(string identifier)
            : base("PublishPage", identifier)
        {
        }

        public PublishPageExportAttribute(string identifier, bool isDefault)
            : base("PublishPage", identifier, isDefault)
        {
        }
    }
}
