/*
 * MEF export attribute for wizard pages. It exports the class under a contract name as IWizardPage
 * and carries the page identifier and default flag through public properties.
 */
namespace Telerik.BlackDragon.Client.UI.Wizard
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.ComponentModel;

    /// <summary>
    /// Only one is allowed per class. MetadataAttribute makes MEF expose Identifier and IsDefault
    /// as export metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class WizardPageExportAttribute : ExportAttribute, IWizardPageMetadata, IIdentifiable
    {
        private readonly string identifier;

        private readonly bool isDefault;

        public WizardPageExportAttribute(string contractName, string identifier)
            : this(contractName, identifier, false)
        {
        }

        public WizardPageExportAttribute(string contractName, string identifier, bool isDefault)
            : base(contractName, typeof(IWizardPage))
        {
            this.identifier = identifier;
            this.isDefault = isDefault;
        }

        public string Identifier
        {
            get { return this.identifier; }
        }

        public bool IsDefault
        {
            get { return this.isDefault; }
        }
    }
}
