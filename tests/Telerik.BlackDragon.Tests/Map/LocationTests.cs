using System;
using System.Globalization;
using Telerik.Windows.Controls.Map;
using Xunit;

namespace Telerik.BlackDragon.Tests.Map
{
    public class LocationTests
    {
        [Fact]
        public void LocationsReadLatitudeFirstAndWriteKmlLongitudeFirst()
        {
            Location location = Location.Parse(" 52.5, 13.25");

            Assert.Equal(52.5, location.Latitude);
            Assert.Equal(13.25, location.Longitude);
            Assert.Equal("13.25,52.5", location.ToKmlString(CultureInfo.InvariantCulture));
            Assert.Equal(location, Location.Parse(location.ToString()));
            Assert.Throws<FormatException>(() => Location.Parse("52.5"));
        }
    }
}
