/*
 * Exports the shared application-type service, set to load the tenant's applications for the
 * "analytics" service.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System.ComponentModel.Composition;

    [Export]
    public class AnalyticsService : TapApplicationTypeServiceBase
    {
        protected override string ServiceName
        {
            get
            {
                return "analytics";
            }
        }
    }
}
