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

        [Fact]
        public void EmptyDiffersFromTheOriginUntilACoordinateIsSet()
        {
            Location location = Location.Empty;

            Assert.True(location.IsEmpty);
            Assert.NotEqual(new Location(0, 0), location);
            location.Latitude = 0;
            Assert.False(location.IsEmpty);
        }

        [Fact]
        public void RectanglesAreNormalizedFromAnyTwoCornersAndCompareByBorders()
        {
            var rect = new LocationRect(new Location(10, 20), new Location(40, 5));

            Assert.Equal(40, rect.North);
            Assert.Equal(10, rect.South);
            Assert.Equal(5, rect.West);
            Assert.Equal(20, rect.East);
            Assert.Equal(rect, LocationRect.Parse(rect.ToString()));
            Assert.True(rect.Contains(new Location(25, 10)));
            Assert.False(rect.Contains(new Location(45, 10)));
        }

        [Fact]
        public void OverlapContainmentAndUnionFollowTheBorders()
        {
            var rect = new LocationRect(new Location(40, 0), new Location(10, 20));
            var overlapping = new LocationRect(new Location(50, 15), new Location(30, 30));
            var apart = new LocationRect(new Location(50, 25), new Location(45, 30));

            Assert.True(rect.Intersect(overlapping));
            Assert.False(rect.Intersect(apart));
            Assert.False(rect.Contains(overlapping));

            LocationRect union = rect.Union(apart);
            Assert.Equal(new LocationRect(new Location(50, 0), new Location(10, 30)), union);
            Assert.Equal(rect, new LocationRect().Union(rect));
        }
    }
}
