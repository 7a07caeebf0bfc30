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

    }
}
