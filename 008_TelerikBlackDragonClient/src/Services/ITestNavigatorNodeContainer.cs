/*
 * Holds test navigator nodes keyed by tests provider id: set or update items, set and query check
 * states for given node ids, and list selected items.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ITestNavigatorNodeContainer
    {
        void SetItems(string testsProviderId, IEnumerable<TestNavigatorNodeData> items);
        void UpdateItems(string testsProviderId, IEnumerable<TestNavigatorNodeData> items);
        void SetCheckState(string testsProviderId, IEnumerable<NodeCheckStateData> checkStateData);
        IEnumerable<NodeCheckStateData> GetCheckState(string testsProviderId, IEnumerable<string> nodeIds);
        IEnumerable<string> GetSelectedItems(string testsProviderId);
    }
}
