/*
 * Maps each caret movement kind to an action and runs the one named by the command parameter,
 * which may be a CaretMovementType value or that value's name as a string. The actions are built
 * once in the constructor and all share the CaretPosition object read at that time. Character and
 * line moves have their own handling of an existing selection when Shift is not held, while the
 * other moves run first and then go through TryClearSelectionOnMove. CanExecute is true exactly
 * when the parameter converts to a movement type.
 */
namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;
    using System.Collections.Generic;
    using Telerik.Windows.Controls.CodeEditor.UI;
    using Telerik.Windows.Controls.CodeEditor.Utilities;

    /// <summary>
    /// Represents a command that moves the caret to specific position inside RadCodeEditor's content.
    /// </summary>
    public class MoveCaretCommand : CodeEditorCommandBase
    {
        /// <summary>
        /// Filled once by InitializeMoveTypeDictionary with twelve entries. ExecuteOverride indexes
        /// it directly, so a converted kind with no entry throws KeyNotFoundException, which the
        /// base Execute catches and reports through the editor's command error handler.
        /// </summary>
        private readonly Dictionary<CaretMovementType, Action> moveTypeToAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveCaretCommand"/> class.
        /// </summary>
        /// <param name="editor">The associated Code Editor instance.</param>
        public MoveCaretCommand(RadCodeEditor editor)
            : base(editor)
        {
            this.moveTypeToAction = new Dictionary<CaretMovementType, Action>();
            this.InitializeMoveTypeDictionary();
        }

        private void InitializeMoveTypeDictionary()
        {
            // Read once and captured by every lambda below, so every move acts on this same
            // CaretPosition object.
            CaretPosition caretPosition = this.AssociatedCodeEditor.CaretPosition;

            Action moveLeft = () =>
            {
                Selection selection = this.AssociatedCodeEditor.Selection;

                // With a selection and no Shift, Left collapses the selection instead of moving
                // one character. A non-reversed selection first sends the caret to its anchored
                // position, while a reversed one leaves the caret where it is.
                if (!selection.IsEmpty && !KeyboardHelper.IsShiftPressed())
                {
                    if (!selection.IsReversed)
                    {
                        caretPosition.MoveToPosition(selection.AnchoredPosition);
                    }

                    selection.Clear();
                    return;
                }

                caretPosition.MoveToPreviousCharacter();
            };

            Action moveRight = () =>
            {
                Selection selection = this.AssociatedCodeEditor.Selection;

                // Mirror of moveLeft: here it is a reversed selection that sends the caret to the
                // anchored position before the selection is cleared.
                if (!selection.IsEmpty && !KeyboardHelper.IsShiftPressed())
                {
                    if (selection.IsReversed)
                    {
                        caretPosition.MoveToPosition(selection.AnchoredPosition);
                    }

                    selection.Clear();
                    return;
                }

                caretPosition.MoveToNextCharacter();
            };

            Action moveLineUp = () =>
            {
                Selection selection = this.AssociatedCodeEditor.Selection;
                // For a non-reversed selection without Shift, the caret is first placed at the
                // anchored position, and the line move then starts from there. Unlike Left and
                // Right, the selection is not cleared here, and the move up always happens.
                if (!selection.IsEmpty && !selection.IsReversed && !KeyboardHelper.IsShiftPressed())
                {
                    caretPosition.BeginUpdate();
                    caretPosition.MoveToPosition(selection.AnchoredPosition);
                    caretPosition.EndUpdate(false);
                }

                caretPosition.MoveLineUp();
            };

            Action moveLineDown = () =>
            {
                Selection selection = this.AssociatedCodeEditor.Selection;
                // Mirror of moveLineUp, but it is triggered by a reversed selection.
                if (!selection.IsEmpty && selection.IsReversed && !KeyboardHelper.IsShiftPressed())
                {
                    caretPosition.BeginUpdate();
                    caretPosition.MoveToPosition(selection.AnchoredPosition);
                    caretPosition.EndUpdate(false);
                }

                caretPosition.MoveLineDown();
            };

            // The page, word, home, end and document moves share one rule: move first, then drop
            // the selection unless Shift is held.
            Action movePageUp = () =>
            {
                this.TryClearSelectionOnMove(() => this.AssociatedCodeEditor.PageUp());
            };

            Action movePageDown = () =>
            {
                this.TryClearSelectionOnMove(() => this.AssociatedCodeEditor.PageDown());
            };

            Action moveToNextWord = () =>
            {
                this.TryClearSelectionOnMove(() => caretPosition.MoveToNextWord());
            };

            Action moveToPreviousWord = () =>
            {
                this.TryClearSelectionOnMove(() => caretPosition.MoveToPreviousWord());
            };

            Action moveToHome = () =>
            {
                this.TryClearSelectionOnMove(() => caretPosition.MoveToHome());
            };

            Action moveToLineEnd = () =>
            {
                this.TryClearSelectionOnMove(() => caretPosition.MoveToLineEnd());
            };

            Action moveToStartOfDocument = () =>
            {
                this.TryClearSelectionOnMove(() => caretPosition.MoveToStartOfDocument());
            };

            Action moveToEndOfDocument = () =>
            {
                this.TryClearSelectionOnMove(() => caretPosition.MoveToEndOfDocument());
            };

            // Dictionary.Add throws on a duplicate key, so each movement kind may appear only
            // once.
            this.moveTypeToAction.Add(CaretMovementType.MoveToPreviousCharacter, moveLeft);
            this.moveTypeToAction.Add(CaretMovementType.MoveToNextCharacter, moveRight);
            this.moveTypeToAction.Add(CaretMovementType.MoveLineUp, moveLineUp);
            this.moveTypeToAction.Add(CaretMovementType.MoveLineDown, moveLineDown);
            this.moveTypeToAction.Add(CaretMovementType.MovePageUp, movePageUp);
            this.moveTypeToAction.Add(CaretMovementType.MovePageDown, movePageDown);
            this.moveTypeToAction.Add(CaretMovementType.MoveToNextWord, moveToNextWord);
            this.moveTypeToAction.Add(CaretMovementType.MoveToPreviousWord, moveToPreviousWord);
            this.moveTypeToAction.Add(CaretMovementType.MoveToHome, moveToHome);
            this.moveTypeToAction.Add(CaretMovementType.MoveToLineEnd, moveToLineEnd);
            this.moveTypeToAction.Add(CaretMovementType.MoveToStartOfDocument, moveToStartOfDocument);
            this.moveTypeToAction.Add(CaretMovementType.MoveToEndOfDocument, moveToEndOfDocument);
        }

        /// <summary>
        /// The move runs before the check, so Shift is read after the caret has moved. A Shift-held
        /// move leaves the selection untouched.
        /// </summary>
        private void TryClearSelectionOnMove(Action moveAction)
        {
            moveAction.Invoke();

            //reset the selection
            if (!this.AssociatedCodeEditor.Selection.IsEmpty && !KeyboardHelper.IsShiftPressed())
            {
                this.AssociatedCodeEditor.Selection.Clear();
            }
        }

        private bool TryConvertToCaretMoveType(object parameter, out CaretMovementType caretMoveType)
        {
            // The default only satisfies the out parameter; callers ignore it when the method
            // returns false.
            caretMoveType = CaretMovementType.MoveToNextCharacter;

            if (parameter is CaretMovementType)
            {
                caretMoveType = (CaretMovementType)parameter;
            }
            else
            {
                bool parsingSucceeded = false;
                // A string such as "MoveLineUp" is parsed with Enum.TryParse. Null, an empty
                // string or any other object type makes the method return false.
                string paramAsString = parameter as string;

                if (!string.IsNullOrEmpty(paramAsString))
                {
                    parsingSucceeded = Enum.TryParse(paramAsString, out caretMoveType);
                }

                if (!parsingSucceeded)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteOverride(object parameter)
        {
            CaretMovementType caretMoveType;
            if (!this.TryConvertToCaretMoveType(parameter, out caretMoveType))
            {
                // This exception does not reach the caller of Execute: the base class catches it
                // and raises the editor's command error notification.
                throw new ArgumentException("parameter");
            }

            this.moveTypeToAction[caretMoveType].Invoke();
        }

        /// <summary>
        /// Determines whether this command can execute.
        /// </summary>
        protected override bool CanExecuteOverride(object parameter)
        {
            CaretMovementType caretMoveType;
            // Only the success flag is used; the converted value is discarded, so CanExecute and
            // ExecuteOverride accept exactly the same parameters.
            return this.TryConvertToCaretMoveType(parameter, out caretMoveType);
        }
    }
}
