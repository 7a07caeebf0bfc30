/*
 * Kinds of caret movement: by character, line, page or word, to the line's start or end, or to the
 * document's start or end.
 */
namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    public enum CaretMovementType
    {
        MoveToPreviousCharacter,

        MoveToNextCharacter,

        MoveLineUp,

        MoveLineDown,

        MovePageUp,

        MovePageDown,

        MoveToNextWord,

        MoveToPreviousWord,

        MoveToHome,

        MoveToLineEnd,

        MoveToStartOfDocument,

        MoveToEndOfDocument
    }
}
