/*
 * Interface for a project properties view model with an initialization call.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public interface IProjectPropertiesViewModel
    {
        void Initialize();
    }
}
