using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls.Map;
using Xunit;

namespace Telerik.BlackDragon.Tests.Map
{
    /// <summary>
    /// The map's locations as its KML reader and its XAML strings give them: KML coordinates are longitude first,
    /// often with an altitude; the map's own strings are latitude first.
    /// </summary>
    public class LocationTests
    {
        [Fact]
        public void KmlCoordinatesReadLongitudeFirstWithoutTheirAltitude()
        {
            var locations = LocationCollection.Parse("13.25,52.5,34\n -0.125 , 51.5,0", true);

            Assert.Equal(new[] { new Location(52.5, 13.25), new Location(51.5, -0.125) }, locations.ToArray());
            Assert.Equal("13.25,52.5 -0.125,51.5", locations.ToString(CultureInfo.InvariantCulture, true));
            Assert.Equal(locations, LocationCollection.Parse(locations.ToString(CultureInfo.InvariantCulture)));
            Assert.Equal(new Location(52.5, 13.25), new LocationConverter().ConvertFrom(" 52.5, 13.25"));
            Assert.Throws<FormatException>(() => LocationCollection.Parse("13.25,52.5 1"));
        }

        [Fact]
        public void DegreesNameTheirHemispheresByLetterNotByKey()
        {
            // The mouse location indicator shows this text; the letters come from the control core's English texts.
            var degrees = new LocationDegrees(new Location(52.5, -0.125));

            Assert.Equal("52° 30' 00.00\" N 00° 07' 30.00\" W ", degrees.ToString(CultureInfo.InvariantCulture));
        }

        [Fact]
        public void PropertyListWrittenWithCommasOnlyKeepsEveryProperty()
        {
            var properties = ExtendedPropertySet.Parse("Name,string,Population,int");

            Assert.Equal(new[] { "Name", "Population" }, properties.Keys.ToArray());
            Assert.Equal(typeof(int), properties["Population"].Type);
        }

        [Fact]
        public void LetteredGridReferenceNamesTheSpotOfItsMetres()
        {
            // TG is the 100 km square at 600 km east, 300 km north; eight digits name a 10 m square, read at its centre.
            var converter = new OSGB36Converter();

            Assert.Equal(converter.ToLocation(new Location(313175, 651405)), converter.ToLocation("TG 5140 1317"));
        }

        [Fact]
        public void UnfilledPathFigureStillWritesItsOutline()
        {
            // The KML reader makes each line string of a multi-geometry an open, unfilled figure.
            var figure = new PathFigureData { IsFilled = false, StartPoint = new Location(0, 90) };
            figure.CalculateLogicalCoordinates(new MercatorProjection());
            var builder = new StringBuilder();

            figure.BuildScreenGeometry(builder, new LogicalToScreenParameters { LogicalWidth = 1, PixelWidth = 256 }, new Point());

            Assert.Equal("M192,128", builder.ToString());
        }
    }
}
