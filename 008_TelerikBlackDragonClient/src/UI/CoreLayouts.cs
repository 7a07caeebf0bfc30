/*
 * String identifiers of the core layouts, usable as layout identifiers such as for
 * ILayoutService.ChangeLayout.
 */
namespace Telerik.BlackDragon.Client.UI
{
    public static class CoreLayouts
    {
        public const string AppDashboard = "AppDashboard";
        public const string SolutionSpace = "SolutionSpace";
        public const string Login = "Login";
        public const string EulaAgreement = "EulaAgreement";
    }
}
