/*
 * Tests the text form of column widths through GridViewLengthConverter, the tab-separated parsing
 * of pasted text, and how an exported style writes its alignment element. AssertParses converts
 * text with the invariant culture and checks both the unit type and the value.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Clipboard;
using Xunit;

namespace Telerik.BlackDragon.Tests.GridView
{
    public class GridViewLengthAndClipboardTests
    {
        [Fact]
        public void ColumnWidthTextParsesToItsKindAndValue()
        {
            // Auto and a bare star both carry the value 1.
            AssertParses("Auto", GridViewLengthUnitType.Auto, 1);
            AssertParses("*", GridViewLengthUnitType.Star, 1);
            AssertParses("2.5*", GridViewLengthUnitType.Star, 2.5);
            AssertParses("120", GridViewLengthUnitType.Pixel, 120);
        }

        [Fact]
        public void ColumnWidthRoundTripsThroughText()
        {
            var converter = new GridViewLengthConverter();
            var text = (string)converter.ConvertTo(null, CultureInfo.InvariantCulture, new GridViewLength(3, GridViewLengthUnitType.Star), typeof(string));

            // A star length writes as its number followed by *, and reading that text back gives
            // an equal length.
            Assert.Equal("3*", text);
            Assert.Equal(new GridViewLength(3, GridViewLengthUnitType.Star), converter.ConvertFrom(null, CultureInfo.InvariantCulture, text));
        }

        [Fact]
        public void PastedTextBecomesATableWithoutTheTrailingEmptyLine()
        {
            // The text ends with a line break, and the second row's second cell is empty.
            var text = "a\tb" + Environment.NewLine + "c\t" + Environment.NewLine;

            var table = ClipboardHelper.ParseStringToTabSeparatedValues(text);

            // The empty line after the last break is dropped, while the empty cell at the end of
            // row two is kept.
            Assert.Equal(2, table.Count);
            Assert.Equal(new[] { "a", "b" }, table[0]);
            Assert.Equal(new[] { "c", string.Empty }, table[1]);
        }

        private static void AssertParses(string text, GridViewLengthUnitType unitType, double value)
        {
            var length = (GridViewLength)new GridViewLengthConverter().ConvertFrom(null, CultureInfo.InvariantCulture, text);

            Assert.Equal(unitType, length.UnitType);
            Assert.Equal(value, length.Value);
        }

        [Fact]
        public void PastedTextWithRaggedRowsIsNotATable()
        {
            // A first row of two cells and a second of one make no table, so the parser returns
            // null.
            Assert.Null(ClipboardHelper.ParseStringToTabSeparatedValues("a\tb" + Environment.NewLine + "c"));
        }

        [Fact]
        public void ExportedStyleWritesEachAlignmentAttributeOnce()
        {
            var style = new ExcelMLStyle("s1");
            style.Alignment.Orientation = ExcelMLOrientation.Vertical;
            style.Alignment.HorizontalAlignment = ExcelMLHorizontalAlignment.Center;
            style.Alignment.VerticalAlignment = ExcelMLVerticalAlignment.Top;

            var alignment = ExcelMLStyle.ParseStyle(style).Element("Alignment");

            // The alignment attributes are looked up in the spreadsheet XML namespace.
            XNamespace ns = "urn:schemas-microsoft-com:office:spreadsheet";
            Assert.Equal("Vertical", (string)alignment.Attribute(ns + "Orientation"));
            Assert.Equal("Center", (string)alignment.Attribute(ns + "Horizontal"));
            Assert.Equal("Top", (string)alignment.Attribute(ns + "Vertical"));
        }

        [Fact]
        public void ColumnWidthTextWithAUnitSuffixParsesToPixels()
        {
            AssertParses("40px", GridViewLengthUnitType.Pixel, 40);
            // At 96 pixels an inch, 72 points and 2.54 centimetres are each one inch, so both give
            // 96 pixels.
            AssertParses("72pt", GridViewLengthUnitType.Pixel, 96);
            AssertParses("2.54cm", GridViewLengthUnitType.Pixel, 96);
        }
    }
}
