using System;
using Telerik.BlackDragon.Client.DebuggerEngine;
using Xunit;

namespace Telerik.BlackDragon.Tests.Debugger
{
    /// <summary>
    /// Positions of a TypeScript file and of the JavaScript the device runs, mapped through the
    /// source map beside it.
    /// </summary>
    public class SourceMapTests
    {
        // Generated line 0: column 0 is original (0,0), column 4 is original (0,2). Generated
        // line 1 (after ';'): column 2 is original (2,4), the original line and column carrying on
        // from the previous segment.
        private const string Map = "{\"version\":3,\"file\":\"app.js\",\"sources\":[\"app.ts\"],\"mappings\":\"AAAA,IAAE;EAEE\"}";

        [Fact]
        public void GeneratedPositionsMapToTheOriginalAndBack()
        {
            var sourceMap = SourceMapFile.ParseSourceMap(Map);

            SourcePosition original;
            Assert.True(sourceMap.TryMapGeneratedToOriginalSource(new SourcePosition(0, 7, SourcePositionType.ZeroBased), out original));
            Assert.Equal(0, original.Line);
            Assert.Equal(5, original.Column);

            // A one-based position is mapped in zero-based terms: (2, 4) is zero-based (1, 3).
            Assert.True(sourceMap.TryMapGeneratedToOriginalSource(new SourcePosition(2, 4, SourcePositionType.OneBased), out original));
            Assert.Equal(2, original.Line);
            Assert.Equal(5, original.Column);

            SourcePosition generated;
            Assert.True(sourceMap.TryMapOriginalToGeneratedSource(new SourcePosition(2, 4, SourcePositionType.ZeroBased), out generated));
            Assert.Equal(1, generated.Line);
            Assert.Equal(2, generated.Column);

            Assert.False(sourceMap.TryMapGeneratedToOriginalSource(new SourcePosition(5, 0, SourcePositionType.ZeroBased), out original));
        }

        [Fact]
        public void MalformedMappingsAreRejected()
        {
            Assert.Throws<FormatException>(() => SourceMapFile.ParseSourceMap("{\"version\":3,\"mappings\":\"A!AA\"}"));

            // "g" has the continuation bit set and nothing follows it.
            Assert.Throws<FormatException>(() => SourceMapFile.ParseSourceMap("{\"version\":3,\"mappings\":\"AAAg\"}"));
        }
    }
}
