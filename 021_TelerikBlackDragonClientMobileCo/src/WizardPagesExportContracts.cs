/*
 * Contract names shared by wizard page exports and the imports that collect them; an export is
 * only found when its contract string matches the import's exactly.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI
{
    public static class WizardPagesExportContracts
    {
        /// <summary>
        /// Contracts for whole wizard pages; PublishPage is the one imported by the publish wizard
        /// view model.
        /// </summary>
        public const string PublishPage = "PublishPage";
        public const string LivePatchPage = "LivePatchPage";
        public const string BuildWizardPage = "BuildWizardPage";
        public const string NativeEmulatorsWizardPage = "NativeEmulatorsWizardPage";
        /// <summary>
        /// Contracts for items shown within each wizard's pages.
        /// </summary>
        public const string PublishPageItem = "PublishPageItem";
        public const string LivePatchPageItem = "LivePatchPageItem";
        public const string BuildWizardPageItem = "BuildWizardPageItem";
        public const string NativeEmulatorsWizardPageItem = "NativeEmulatorsWizardPageItem";
        /// <summary>
        /// Contracts for per-platform or per-feature sub-items nested under those items.
        /// </summary>
        public const string AndroidBuildSubItem = "AndroidBuildSubItem";
        public const string iOSBuildSubItem = "iOSBuildSubItem";
        public const string WP8BuildSubItem = "WP8BuildSubItem";
        public const string PublishWizardTamSubItem = "PublishWizardTamSubItem";
        public const string NativeEmulatorsWizardAndroidSubItem = "NativeEmulatorsWizardAndroidSubItem";
    }
}
