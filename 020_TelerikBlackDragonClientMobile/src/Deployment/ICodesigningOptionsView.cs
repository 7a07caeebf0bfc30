/*
 * A view that exposes its view model, typed by the generic parameter.
 */
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.Mobile.Deployment;

namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    public interface ICodesigningOptionsView<TViewModel>
    {
        TViewModel ViewModel { get; }
    }
}
