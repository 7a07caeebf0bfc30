/*
 * Checks that switching an AutoRange from zero-based to not zero-based after construction gives
 * the same minimum, maximum and step as building it that way from the start.
 */
using Telerik.Windows.Controls.BulletGraph;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataVisualization
{
    public class AutoRangeTests
    {
        [Fact]
        public void TurningZeroBasedOffGivesTheRangeOfAFreshCalculation()
        {
            var range = new AutoRange(80, 95, 3);

            range.IsZeroBased = false;

            var fresh = new AutoRange(80, 95, 3, false);
            Assert.Equal(new[] { fresh.ActualMinValue, fresh.ActualMaxValue, fresh.ActualStep }, new[] { range.ActualMinValue, range.ActualMaxValue, range.ActualStep });
            // Besides matching the fresh range, the expected values fix the result: 80 to 95 with
            // a step of 5, so the minimum stays at the data minimum rather than zero.
            Assert.Equal(new[] { 80d, 95d, 5d }, new[] { range.ActualMinValue, range.ActualMaxValue, range.ActualStep });
        }
    }
}
