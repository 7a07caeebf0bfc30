/*
 * Category values for an app: companion or developer app.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    public enum AppCategoryType
    {
        CompanionApp = 0,
        DeveloperApp = 1
    }
}
