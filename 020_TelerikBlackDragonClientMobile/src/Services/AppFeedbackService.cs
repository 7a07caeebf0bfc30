/*
 * Exports the shared application-type service, set to load the tenant's applications for the
 * "feedback" service.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System.ComponentModel.Composition;

    [Export]
    public class AppFeedbackService : TapApplicationTypeServiceBase
    {
        protected override string ServiceName
        {
            get
            {
                return "feedback";
            }
        }
    }
}
