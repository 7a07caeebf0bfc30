/*
 * Parses a JSON source map into per-generated-line lists of segments and answers position lookups
 * in both directions. ParseSourceMap splits the mappings string into lines at ';' and into
 * segments at ','. It decodes each segment's VLQ fields and keeps running totals, so every segment
 * stores absolute zero-based positions. Each lookup converts its input to zero-based, picks the
 * last line whose span admits the position, and hands it to that line's segment search.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class SourceMapFile
    {
        private const char LineSeparatorChar = ';';
        private const char SegmentSeparatorChar = ',';
        /// <summary>
        /// Indexes into a decoded segment's fields; index 1 is not read, and a field missing from a
        /// short segment counts as zero.
        /// </summary>
        private const int GeneratedColumnOffset = 0;
        private const int OriginalLineOffset = 2;
        private const int OriginalColumnOffset = 3;

        private readonly List<SourceMapLine> sourceLines;

        public SourceMapFile(string fileName, int fileVersion)
        {
            this.FileName = fileName;
            this.FileVersion = fileVersion;
            this.sourceLines = new List<SourceMapLine>();
        }

        public string FileName { get; private set; }

        public int FileVersion { get; private set; }

        public static SourceMapFile ParseSourceMap(string textContents)
        {
            var sourceMapData = JsonConvert.DeserializeObject<SourceMapData>(textContents);

            var sourceMapFile = new SourceMapFile(sourceMapData.Name, sourceMapData.Version);

            if (!string.IsNullOrEmpty(sourceMapData.Mappings))
            {
                var sourceLines = sourceMapData.Mappings.Split(LineSeparatorChar);

                // Fields are deltas summed across the whole mapping: original line and column
                // carry over from one line to the next, while the generated column resets at each
                // ';'.
                var originalLine = 0;
                var originalColumn = 0;
                var generatedLine = 0;
                var generatedColumn = 0;

                foreach (var sourceLine in sourceLines)
                {
                    var sourceSegments = sourceLine.Split(SegmentSeparatorChar);
                    var mapSourceLine = new SourceMapLine();

                    // An empty line still splits into one empty segment, which decodes to no
                    // fields and adds a segment at generated column 0 with the carried-over
                    // original position.
                    foreach (var sourceSegment in sourceSegments)
                    {
                        var sequence = VlqCodeSequence.ParseCodeSequence(sourceSegment);

                        // Example: segments with fields [4,0,2,3] then [5,0,1,-1] give generated
                        // column 4 and original (2,3), then generated column 9 and original (3,2).
                        originalLine += sequence.GetValueOrDefault(OriginalLineOffset);
                        originalColumn += sequence.GetValueOrDefault(OriginalColumnOffset);
                        generatedColumn += sequence.GetValueOrDefault(GeneratedColumnOffset);

                        var originalPosition = new SourcePosition(originalLine, originalColumn, SourcePositionType.ZeroBased);
                        var generatedPosition = new SourcePosition(generatedLine, generatedColumn, SourcePositionType.ZeroBased);

                        var sourceSegmentMap = new SourceMapSegment(originalPosition, generatedPosition);
                        mapSourceLine.AddSourceSegment(sourceSegmentMap);
                    }

                    sourceMapFile.AddSourceLine(mapSourceLine);

                    // Each ';' advances the generated line, so a line's index in sourceLines
                    // equals its zero-based generated line.
                    generatedLine++;
                    generatedColumn = 0;
                }
            }

            return sourceMapFile;
        }

        public void AddSourceLine(SourceMapLine sourceLine)
        {
            this.sourceLines.Add(sourceLine);
        }

        public bool TryMapGeneratedToOriginalSource(SourcePosition generatedPosition, out SourcePosition originalPosition)
        {
            // Stored positions are zero-based and the span checks compare Type, so the input is
            // converted before the search.
            SourcePosition zeroBasedPosition = generatedPosition.AsZeroBased();
            // FindLast prefers the latest added line whose span admits the position; when no span
            // admits it, the result is false with a null position.
            SourceMapLine updatedSourceLine = this.sourceLines.FindLast(sourceLine => sourceLine.CanMapGeneratedToOriginalSource(zeroBasedPosition));

            if (updatedSourceLine != null)
            {
                return updatedSourceLine.TryMapGeneratedToOriginalSource(zeroBasedPosition, out originalPosition);
            }

            originalPosition = null;
            return false;
        }

        public bool TryMapOriginalToGeneratedSource(SourcePosition originalPosition, out SourcePosition generatedPosition)
        {
            SourcePosition zeroBasedPosition = originalPosition.AsZeroBased();
            // Several lines can share original lines, so the latest added line that admits the
            // position is the one searched.
            SourceMapLine updatedSourceLine = this.sourceLines.FindLast(sourceLine => sourceLine.CanMapOriginalToGeneratedSource(zeroBasedPosition));
            if (updatedSourceLine != null)
            {
                return updatedSourceLine.TryMapOriginalToGeneratedSource(zeroBasedPosition, out generatedPosition);
            }

            generatedPosition = null;
            return false;
        }
    }
}
