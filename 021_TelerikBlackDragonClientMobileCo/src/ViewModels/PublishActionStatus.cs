/*
 * Outcome of a post-build publish action: Success or Failiure.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public enum PublishActionStatus
    {
        Success,
        Failiure
    }
}
