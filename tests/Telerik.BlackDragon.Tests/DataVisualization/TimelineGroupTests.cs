/*
 * Checks that GroupData comparison operators order groups by start ticks: a group starting at 100
 * is less than, and not greater than, one starting at 300.
 */
using Telerik.Windows.Controls.Timeline;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataVisualization
{
    public class TimelineGroupTests
    {
        [Fact]
        public void GroupsAreOrderedByTheirStart()
        {
            var early = new GroupData { StartTicks = 100, EndTicks = 200 };
            var late = new GroupData { StartTicks = 300, EndTicks = 400 };

            Assert.True(early < late);
            Assert.False(early > late);
            Assert.True(late > early);
        }
    }
}
