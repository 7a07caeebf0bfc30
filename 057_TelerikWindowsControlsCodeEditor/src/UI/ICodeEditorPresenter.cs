/*
 * Contract for the view that shows a RadCodeEditor. It exposes the scroll offsets and viewport,
 * with an event raised when the viewport changes. It converts between three coordinate kinds: view
 * points, document points and caret positions. It also places, moves and hides a drop marker.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public interface ICodeEditorPresenter
    {
        RadCodeEditor Editor { get; }

        double HorizontalScrollOffset { get; }

        double VerticalScrollOffset { get; }

        event EventHandler ViewportChanged;

        Rect Viewport { get; }

        /// <summary>
        /// View points and document points convert in both directions, and a caret position maps to
        /// either kind of point.
        /// </summary>
        Point GetDocumentPointFromViewPoint(Point point);

        Point GetViewPointFromDocumentPoint(Point point);

        CaretPosition GetPositionFromViewPoint(Point point);

        Point GetViewPointFromPosition(CaretPosition position);

        Point GetDocumentPointFromPosition(CaretPosition position);

        /// <summary>
        /// Drop-marker members take caret positions, so a marker always sits at a text position
        /// rather than at a raw point.
        /// </summary>
        void ShowDropMarker(CaretPosition position);

        void HideDropMarker();

        void MoveDropMarker(CaretPosition position);

        void MoveCaretToPositionInView(CaretPosition caretPosition, Point positionInView, bool moveToNextIfOutOfBox);
    }
}
