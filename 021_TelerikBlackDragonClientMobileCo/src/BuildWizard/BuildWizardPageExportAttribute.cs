/*
 * Marks a class as a build wizard page for MEF, exporting it under the fixed contract name
 * "BuildWizardPage" with the identifier the caller supplies.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class BuildWizardPageExportAttribute : WizardPageExportAttribute
    {
        public BuildWizardPageExportAttribute(string identifier) : base("BuildWizardPage", identifier)
        {

        }

        /// <summary>
        /// The isDefault flag goes to the base attribute unchanged.
        /// </summary>
        public BuildWizardPageExportAttribute(string identifier, bool isDefault) : base("BuildWizardPage", identifier, isDefault)
        {

        }
    }
}
