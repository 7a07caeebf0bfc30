/*
 * Fills the navigator by asking every imported provider for its nodes at once, flattening their
 * results into one sequence and handing it to the shared view model, which replaces its items.
 * Clearing goes straight to the view model. A failure while fetching is logged with high priority
 * and not rethrown, so the view model keeps its previous items and callers awaiting the load never
 * see a fault.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Providers;
    using ViewModels;
    using ItemNodes;
    using Logging;

    [Export(typeof(IDataNavigatorService))]
    internal class DataNavigatorService : IDataNavigatorService
    {
        [Import]
        public ILogger LoggerService { get; set; }

        [Import]
        public DataNavigatorViewModel DataNavigatorViewModel { get; set; }

        [ImportMany]
        public IEnumerable<IDataNavigatorProvider> DataNavigatorProviders { get; set; }

        public async Task LoadNavigatorNodesAsync()
        {
            try
            {
                var dataNavigatorNodes = await GetNavigatorNodesAsync();

                DataNavigatorViewModel.LoadNavigatorNodes(dataNavigatorNodes);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not its stack trace or inner exceptions.
                LoggerService.Log(ex.Message, category: Category.Exception, priority: Priority.High);
            }
        }

        private async Task<IEnumerable<DataNavigatorNode>> GetNavigatorNodesAsync()
        {
            // Select is lazy; Task.WhenAll enumerates it and starts every provider's call before
            // awaiting any, so the providers run concurrently. With no providers the result is
            // empty, and one faulting provider faults the whole wait.
            var getNavigatorNodesTasks = DataNavigatorProviders.Select(dataNavigatorProvider => dataNavigatorProvider.GetNavigatorNodesAsync());

            var dataNavigatorNodes = await Task.WhenAll(getNavigatorNodesTasks);

            // Results are flattened in provider order, so providers returning 2 and 3 nodes give
            // one sequence of 5 nodes.
            return dataNavigatorNodes.SelectMany(dataNavigatorNodes1 => dataNavigatorNodes1);
        }

        public void ClearNavigatorNodes()
        {
            DataNavigatorViewModel.ClearNavigatorNodes();
        }
    }
}
