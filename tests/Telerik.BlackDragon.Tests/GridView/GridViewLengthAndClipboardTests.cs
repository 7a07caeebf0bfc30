using System;
using System.Globalization;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Clipboard;
using Xunit;

namespace Telerik.BlackDragon.Tests.GridView
{
    public class GridViewLengthAndClipboardTests
    {
        [Theory]
        [InlineData("Auto", GridViewLengthUnitType.Auto, 1)]
        [InlineData("*", GridViewLengthUnitType.Star, 1)]
        [InlineData("2.5*", GridViewLengthUnitType.Star, 2.5)]
        [InlineData("120", GridViewLengthUnitType.Pixel, 120)]
        public void ColumnWidthTextParsesToItsKindAndValue(string text, GridViewLengthUnitType unitType, double value)
        {
            var length = (GridViewLength)new GridViewLengthConverter().ConvertFrom(null, CultureInfo.InvariantCulture, text);

            Assert.Equal(unitType, length.UnitType);
            Assert.Equal(value, length.Value);
        }

        [Fact]
        public void ColumnWidthRoundTripsThroughText()
        {
            var converter = new GridViewLengthConverter();
            var text = (string)converter.ConvertTo(null, CultureInfo.InvariantCulture, new GridViewLength(3, GridViewLengthUnitType.Star), typeof(string));

            Assert.Equal("3*", text);
            Assert.Equal(new GridViewLength(3, GridViewLengthUnitType.Star), converter.ConvertFrom(null, CultureInfo.InvariantCulture, text));
        }

        [Fact]
        public void PastedTextBecomesATableWithoutTheTrailingEmptyLine()
        {
            var text = "a\tb" + Environment.NewLine + "c\t" + Environment.NewLine;

            var table = ClipboardHelper.ParseStringToTabSeparatedValues(text);

            Assert.Equal(2, table.Count);
            Assert.Equal(new[] { "a", "b" }, table[0]);
            Assert.Equal(new[] { "c", string.Empty }, table[1]);
        }

        [Fact]
        public void PastedTextWithRaggedRowsIsNotATable()
        {
            Assert.Null(ClipboardHelper.ParseStringToTabSeparatedValues("a\tb" + Environment.NewLine + "c"));
        }
    }
}
