namespace Telerik.BlackDragon.Client.UI.Services
{
    /// <summary>
    /// A view that shows the results of a find; <see cref="IFindResultsViewService"/> keeps them.
    /// </summary>
    public interface IFindResultsView
    {
    }
}
