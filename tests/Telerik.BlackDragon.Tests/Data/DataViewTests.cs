/*
 * Tests the data controls' view models against a DataItemCollection. A DataItemCollection is
 * filled with Row objects, and each view model changes which rows the collection exposes, by
 * paging or through its filter descriptors. Each test enumerates the collection to see the result.
 * The last test checks a flags-enum editor for an enum that has no zero member.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls.Data.DataFilter;
using Telerik.Windows.Controls.Data.DataPager;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Telerik.Windows.Data;
using Xunit;

namespace Telerik.BlackDragon.Tests.Data
{
    /// <summary>The data controls' view models over the items collection of a grid (the data core stand-in).</summary>
    public class DataViewTests
    {
        [Fact]
        public void PagerOverTheItemsCollectionCountsEveryPageAndShowsTheLast()
        {
            var items = new DataItemCollection();
            items.SetItemsSource(Enumerable.Range(1, 25).Select(i => new Row { Age = i }).ToList());

            // With 25 rows and a page size of 10, there are ceil(25 / 10) = 3 pages. Moving to the
            // last page makes the collection expose only the remaining rows, 21 to 25.
            var pager = new DataPagerViewModel(items, 10);

            Assert.Equal(3, pager.PageCount);
            Assert.True(pager.CanMoveToLastPage);
            Assert.True(pager.MoveToLastPage());
            Assert.Equal(new[] { 21, 22, 23, 24, 25 }, items.Cast<Row>().Select(r => r.Age));
        }

        [Fact]
        public void SwitchingTheRootFilterToOrFiltersAgain()
        {
            var items = new DataItemCollection();
            items.SetItemsSource(Enumerable.Range(1, 10).Select(i => new Row { Age = i }).ToList());
            // The root composite is bound to the collection's filter descriptors, so descriptors
            // added to the collection are combined by its operator.
            var root = new CompositeFilterViewModel(items.FilterDescriptors, new ItemPropertyDefinition[0], true, null);
            items.FilterDescriptors.Add(new FilterDescriptor("Age", FilterOperator.IsLessThan, 3));
            items.FilterDescriptors.Add(new FilterDescriptor("Age", FilterOperator.IsGreaterThan, 8));
            // Under the default And, Age < 3 and Age > 8 exclude every row.
            Assert.Equal(0, items.Count);

            // Changing only the operator refilters without re-adding descriptors: the rows with
            // Age < 3 or Age > 8 are 1, 2, 9 and 10.
            root.LogicalOperator = FilterCompositionLogicalOperator.Or;

            Assert.Equal(new[] { 1, 2, 9, 10 }, items.Cast<Row>().Select(r => r.Age));
        }

        [Fact]
        public void FiltersAddedInTheDataFilterFilterByTheirMemberUntilRemoved()
        {
            var items = new DataItemCollection();
            items.SetItemsSource(Enumerable.Range(1, 10).Select(i => new Row { Age = i }).ToList());
            var root = new RootFilterViewModel(items.FilterDescriptors, new[] { new ItemPropertyDefinition("Age", typeof(int)) }, true, null);

            // The new filter takes the first member. (Picking another one compares the definitions, dependency objects
            // whose Equals Mono's WindowsBase does not implement.)
            root.AddFilter.Execute(null);
            // With Age < 4, ages 1 to 3 remain.
            var filter = root.CompositeFilter.Filters.Single().SimpleFilter;
            Assert.Equal("Age", filter.SelectedMember.PropertyName);
            filter.Operator = FilterOperator.IsLessThan;
            filter.Value = 4;

            Assert.Equal(new[] { 1, 2, 3 }, items.Cast<Row>().Select(r => r.Age));

            // The second filter is combined with the first: 1 < Age < 4 leaves 2 and 3.
            root.AddFilter.Execute(null);
            var second = root.CompositeFilter.Filters[1];
            second.SimpleFilter.Operator = FilterOperator.IsGreaterThan;
            second.SimpleFilter.Value = 1;
            Assert.Equal(new[] { 2, 3 }, items.Cast<Row>().Select(r => r.Age));

            // Removing the second filter restores the result of the first filter alone.
            second.RemoveFilter.Execute(null);

            Assert.Equal(new[] { 1, 2, 3 }, items.Cast<Row>().Select(r => r.Age));
        }

        [Fact]
        public void AFlagsEditorHoldingZeroOfAnEnumWithoutAZeroMemberSelectsNoMember()
        {
            // The editor holds "Read" until EnumValue is set to 0, which matches no member, so the
            // update must clear every item rather than keep Read selected.
            var viewModel = new FlagEnumEditorViewModel();
            viewModel.CreateEnumItemsSource(typeof(Access));
            viewModel.Value = "Read";
            viewModel.EnumValue = (Access)0;

            viewModel.UpdateSelectedStateOfItems();

            Assert.DoesNotContain(viewModel.EnumItemsSource, i => i.IsSelected);
        }

        /// <summary>
        /// Has no member equal to 0, which is the case the editor test needs.
        /// </summary>
        [Flags]
        public enum Access
        {
            Read = 1,
            Write = 2
        }

        public class Row
        {
            public int Age { get; set; }
        }
    }
}
