/*
 * Exports the generic project-properties view model, closed over IPropertyPageView, to MEF under
 * this concrete type.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance rather than one shared across the container.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ProjectPropertiesViewModel : ProjectPropertiesViewModel<IPropertyPageView>
    {

    }
}
