/*
 * Checks that a ProjectedView over an observable collection, read for the first time only after
 * the collection has changed, lists DataItem values in the collection's current order.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataVisualization
{
    public class ProjectedViewTests
    {
        [Fact]
        public void ProjectedViewFirstReadAfterSourceChangesMatchesTheSource()
        {
            var source = new ObservableCollection<int> { 1, 2, 3 };
            var view = new ProjectedView<Projected>(source);

            source.Add(4);
            // Both changes land before the view is first enumerated, so the one read must reflect
            // {1, 2, 3} with 4 appended and the first item removed: 2, 3, 4.
            source.RemoveAt(0);

            Assert.Equal(new object[] { 2, 3, 4 }, view.Select(item => item.DataItem).ToArray());
        }

        /// <summary>
        /// Projection type for the view; it only stores the DataItem it is given.
        /// </summary>
        public class Projected : IDataItemContainer
        {
            public object DataItem { get; set; }
        }
    }
}
