/*
 * Marks a class as a live patch wizard page for MEF, exporting it under the fixed contract name
 * "LivePatchPage" with the identifier the caller supplies.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Publish
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class LivePatchPageExportAttribute : WizardPageExportAttribute
    {
        public LivePatchPageExportAttribute(string identifier) : base("LivePatchPage", identifier)
        {

        }

        /// <summary>
        /// The isDefault flag goes to the base attribute unchanged.
        /// </summary>
        public LivePatchPageExportAttribute(string identifier, bool isDefault) : base("LivePatchPage", identifier, isDefault)
        {

        }
    }
}
