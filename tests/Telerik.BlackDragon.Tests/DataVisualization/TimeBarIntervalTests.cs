using System;
using Telerik.Windows.Controls.TimeBar;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataVisualization
{
    public class TimeBarIntervalTests
    {
        /// <summary>Centuries run from xx01 to xx00, so 1900 is the last year of the century that starts in 1801.</summary>
        [Fact]
        public void TheLastYearOfACenturyLiesInThatCentury()
        {
            var date = new DateTime(1900, 6, 1);

            Assert.Equal(new DateTime(1801, 1, 1), CenturyInterval.GetCenturyStart(date));
            Assert.Equal(new DateTime(1901, 1, 1), CenturyInterval.GetCenturyEnd(date));
        }

        /// <summary>A millisecond period starts at its own millisecond; only the ticks below it are dropped.</summary>
        [Fact]
        public void AMillisecondPeriodStartsAtItsMillisecond()
        {
            var date = new DateTime(2020, 3, 4, 12, 30, 15, 250).AddTicks(3);

            Assert.Equal(new DateTime(2020, 3, 4, 12, 30, 15, 250), new MillisecondInterval().ExtractIntervalStart(date));
        }
    }
}
