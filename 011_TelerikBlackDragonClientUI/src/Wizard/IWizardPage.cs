/*
 * Describes a titled wizard page that receives navigation data and can raise navigation requests.
 */
namespace Telerik.BlackDragon.Client.UI.Wizard
{
    public interface IWizardPage : INavigationEventSource
    {
        string Title { get; }

        void OnNavigating(object data);
    }
}
