/*
 * Covers how marker spans are kept across text versions. VersionedSpanTranslatorProvider hands out
 * the translator registered for a file, or else a DefaultVersionedSpanTranslator. TextSpan
 * supplies the line and column arithmetic behind this: shifting, containment, union and parsing.
 * ShiftingTranslator moves every span forward by location (2, 1) and stamps it with the requested
 * version, so a span it touched is easy to tell from one the default returned.
 */
using Telerik.BlackDragon.Client.Markers.Implementation;
using Telerik.BlackDragon.Client.Text;
using Telerik.BlackDragon.Client.Text.Versioning;
using Telerik.BlackDragon.Common.IO;
using Xunit;

namespace Telerik.BlackDragon.Tests.Client
{
    public class TextMarkerTests
    {
        private class ShiftingTranslator : IVersionedSpanTranslator
        {
            public VersionedSpan TranslateTo(VersionedSpan versionedSpan, int version)
            {
                return new VersionedSpan(versionedSpan.Span.ShiftForward(new TextLocation(2, 1)), version);
            }
        }

        [Fact]
        public void ProviderUsesTheFileTranslatorWhileRegisteredAndTheDefaultOtherwise()
        {
            var provider = new VersionedSpanTranslatorProvider();
            // A fresh reference with the same path is looked up below, so the provider is expected
            // to match files by path and not by the instance that was registered.
            var file = FileSystemReference.Create(@"app\index.js");
            var span = new VersionedSpan(new TextSpan(1, 1, 1, 4), 1);

            provider.RegisterFileTranslator(file, new ShiftingTranslator());

            Assert.Equal(new TextSpan(2, 1, 2, 4), provider.GetTranslator(FileSystemReference.Create(@"app\index.js")).TranslateTo(span, 2).Span);
            // Any other file gets the default translator, which leaves the span's text range
            // unchanged.
            Assert.Equal(span.Span, provider.GetTranslator(FileSystemReference.Create(@"app\other.js")).TranslateTo(span, 2).Span);

            provider.UnregisterFileTranslator(file);

            Assert.IsType<DefaultVersionedSpanTranslator>(provider.GetTranslator(file));
        }

        [Fact]
        public void DefaultTranslatorRelabelsOlderSpansAndKeepsNewerOnes()
        {
            var translator = new DefaultVersionedSpanTranslator();
            var span = new TextSpan(2, 3, 2, 8);

            // Version 1 is older than the target 4, so the span keeps its range and anchoring mode
            // and is relabelled 4. Version 6 is newer and comes back with its own number.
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

            // The union runs from the earlier start (1,5) to the later end (3,2), whichever
            // argument comes first, and the empty span adds nothing.
            Assert.Equal(new TextSpan(1, 5, 3, 2), TextSpan.Union(second, first));
            Assert.Equal(first, TextSpan.Union(TextSpan.Empty, first));
        }

        [Fact]
        public void ParseReadsFourNumbersAndRejectsOtherShapes()
        {
            // Surrounding spaces are tolerated, and three numbers throw FormatException.
            Assert.Equal(new TextSpan(1, 2, 3, 4), TextSpan.Parse(" 1 2 3 4 "));
            Assert.Throws<System.FormatException>(() => TextSpan.Parse("1 2 3"));
        }
    }
}
