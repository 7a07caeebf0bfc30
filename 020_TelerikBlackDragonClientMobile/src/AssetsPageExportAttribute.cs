/*
 * Class metadata attribute exporting a type under the IAssetsPageView contract with the
 * constructor's identifier, plus a settable parent identifier placing the page in a hierarchy.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.ComponentModel;

    [AttributeUsage(AttributeTargets.Class)]
    [System.ComponentModel.Composition.MetadataAttribute]
    public class AssetsPageExportAttribute : InteractableExportAttributeBase, IHierarchical
    {
        public string ParentIdentifier { get; set; }

        public AssetsPageExportAttribute(string identifier)
            : base(typeof(IAssetsPageView), identifier)
        {
        }
    }
}
