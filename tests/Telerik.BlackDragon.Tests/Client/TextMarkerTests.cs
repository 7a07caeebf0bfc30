using Telerik.BlackDragon.Client.Markers.Implementation;
using Telerik.BlackDragon.Client.Text;
using Telerik.BlackDragon.Client.Text.Versioning;
using Xunit;

namespace Telerik.BlackDragon.Tests.Client
{
    public class TextMarkerTests
    {
        [Fact]
        public void DefaultTranslatorRelabelsOlderSpansAndKeepsNewerOnes()
        {
            var translator = new DefaultVersionedSpanTranslator();
            var span = new TextSpan(2, 3, 2, 8);

            var older = translator.TranslateTo(new VersionedSpan(span, 1, SpanAnchoringMode.EdgeExclusive), 4);
            var newer = translator.TranslateTo(new VersionedSpan(span, 6), 4);

            Assert.Equal(new VersionedSpan(span, 4, SpanAnchoringMode.EdgeExclusive), older);
            Assert.Equal(6, newer.VersionNumber);
        }

        [Fact]
        public void ShiftingForwardAndBackwardByTheSameAnchorRestoresTheSpan()
        {
            var anchor = new TextLocation(5, 10);
            var relative = new TextSpan(1, 3, 2, 4);

            var absolute = relative.ShiftForward(anchor);

            Assert.Equal(new TextSpan(5, 12, 6, 4), absolute);
            Assert.Equal(relative, absolute.ShiftBackward(anchor));
        }

        [Fact]
        public void MultiLineSpanBoundsColumnsOnlyOnItsFirstAndLastLine()
        {
            var span = new TextSpan(2, 5, 4, 3);

            Assert.True(span.Contains(new TextLocation(3, 100)));
            Assert.False(span.Contains(new TextLocation(2, 4)));
            Assert.False(span.Contains(new TextLocation(4, 4)));
            Assert.True(span.Contains(new TextSpan(2, 5, 4, 3)));
        }

        [Fact]
        public void UnionCoversBothSpansAndIgnoresTheEmptySpan()
        {
            var first = new TextSpan(1, 5, 1, 9);
            var second = new TextSpan(3, 1, 3, 2);

            Assert.Equal(new TextSpan(1, 5, 3, 2), TextSpan.Union(second, first));
            Assert.Equal(first, TextSpan.Union(TextSpan.Empty, first));
        }

        [Fact]
        public void ParseReadsFourNumbersAndRejectsOtherShapes()
        {
            Assert.Equal(new TextSpan(1, 2, 3, 4), TextSpan.Parse(" 1 2 3 4 "));
            Assert.Throws<System.FormatException>(() => TextSpan.Parse("1 2 3"));
        }
    }
}
