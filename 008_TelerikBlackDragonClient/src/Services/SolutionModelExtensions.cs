/*
 * Copies a solution model's AppId and Name into a new ApplicationInfo and sets no other property.
 * A null model throws NullReferenceException.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using Telerik.BlackDragon.Common.Data;

    public static class SolutionModelExtensions
    {
        public static ApplicationInfo ToApplicationInfo(this ISolutionModel solutionModel)
        {
            var appInfo = new ApplicationInfo
            {
                AppId = solutionModel.AppId,
                SolutionName = solutionModel.Name
            };

            return appInfo;
        }
    }
}
