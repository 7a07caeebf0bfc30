/*
 * Marks a class as an MEF export under a caller-chosen contract, with the fixed type
 * IPlatformItemViewModel. It carries platform metadata (default, new, feature identifier, device
 * platform) that importers read through IPlatformItemViewModelMetadata. Being settable properties
 * outside the constructor, these can only be set as named arguments where the attribute is
 * applied.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class WizardPlatformViewModelExportAttribute : PageItemViewModelExportAttribute, IPlatformItemViewModelMetadata
    {
        public bool IsDefault
        {
            get; set;
        }

        public bool IsNew
        {
            get; set;
        }
        public string FeatureIdentifier
        {
            get; set;
        }

        public DevicePlatform DevicePlatform
        {
            get; set;
        }

        /// <summary>
        /// Hints go to the base attribute as given, and any number of them, including none, is
        /// allowed.
        /// </summary>
        public WizardPlatformViewModelExportAttribute(string contract, string identifier, params string[] hints)
            : base(contract, typeof(IPlatformItemViewModel), identifier, hints)
        { }
    }
}
