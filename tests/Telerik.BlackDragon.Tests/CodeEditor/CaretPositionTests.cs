/*
 * Checks CaretPosition in the code editor: a position anchored in a TextDocument that tracks
 * inserts and deletes, and word-by-word movement. Lines and columns are 0-based, so (1, 4) in "int
 * x;\nint y;" is the y.
 */
using Telerik.Windows.Controls.CodeEditor.UI;
using Telerik.Windows.Documents.Code.Text;
using Xunit;

namespace Telerik.BlackDragon.Tests.CodeEditor
{
    public class CaretPositionTests
    {
        [Fact]
        public void AnAnchoredPositionFollowsTheEditsAroundIt()
        {
            var document = new TextDocument("int x;\nint y;");
            var position = new CaretPosition(document, 1, 4, PositionAnchoringType.Forward);

            document.Insert(0, "// c\n");
            Assert.Equal(2, position.LineNumber);
            Assert.Equal(4, position.ColumnNumber);

            // Text typed at the position goes before it.
            document.Insert(position.Index, "zz");
            // With forward anchoring, the two characters typed at the index push the column from 4
            // to 6.
            Assert.Equal(6, position.ColumnNumber);

            // A deleted range that holds the position leaves it at the range's start.
            TextSnapshotLine line = document.CurrentSnapshot.GetLineFromLineNumber(1);
            document.Delete(line.SpanIncludingLineBreak);
            Assert.Equal(1, position.LineNumber);
            Assert.Equal(6, position.ColumnNumber);
            Assert.Equal("// c\nint zzy;", document.CurrentSnapshot.GetText());
        }

        [Fact]
        public void NextWordStopsAtWordStartsAndSkipsTheIndentationOfTheNextLine()
        {
            var document = new TextDocument("foo.bar baz\n    qux");
            var position = new CaretPosition(document, 0, 0);

            // From column 0 the stops are 3 at the '.', then 4 at "bar", then 8 at "baz". From the
            // line end, the next stop is "qux", past four spaces of indentation.
            Assert.True(position.MoveToNextWord());
            Assert.Equal(3, position.ColumnNumber);
            Assert.True(position.MoveToNextWord());
            Assert.Equal(4, position.ColumnNumber);
            Assert.True(position.MoveToNextWord());
            Assert.Equal(8, position.ColumnNumber);
            position.MoveToLineEnd();
            Assert.True(position.MoveToNextWord());
            Assert.Equal(1, position.LineNumber);
            Assert.Equal(4, position.ColumnNumber);
        }
    }
}
