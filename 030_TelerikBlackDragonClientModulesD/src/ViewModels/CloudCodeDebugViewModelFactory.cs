/*
 * Builds a debug view model and composes it at once, since composition triggers its
 * OnImportsSatisfied, which sets up the web view and its load handler.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels
{
    using System.ComponentModel.Composition;

    [Export(typeof(ICloudCodeDebugViewModelFactory))]
    public class CloudCodeDebugViewModelFactory : ICloudCodeDebugViewModelFactory
    {
        [Import]
        public ICompositionService CompositionService { get; set; }

        public ICloudCodeDebugViewModel Create(string queryString)
        {
            var viewModel = new CloudCodeDebugViewModel(queryString);
            CompositionService.SatisfyImportsOnce(viewModel);

            return viewModel;
        }
    }
}
