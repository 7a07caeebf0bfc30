using System;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	/// <summary>
	///  Keeps a state of the selection
	/// </summary>
	public class SelectionState : IDisposable
	{
		/// <summary>
		/// Gets the start position.
		/// </summary>
		public CaretPosition StartPosition { get; private set; }

		/// <summary>
		/// Gets the end position.
		/// </summary>
		public CaretPosition EndPosition { get; private set; }

		/// <summary>
		/// Gets the mode.
		/// </summary>
		public TextSelectionMode Mode { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionState"/> class.
		/// </summary>
		/// <param name="selection">The selection.</param>
		/// <param name="anchorPositions">if set to <c>true</c> [anchor positions].</param>
		public SelectionState(Selection selection, bool anchorPositions)
		{
			if (selection == null)
			{
				throw new ArgumentNullException("selection");
			}

			// Forward anchoring lets the copied positions follow later document edits. With None
			// they stay where they were.
			PositionAnchoringType anchoringType = anchorPositions ? PositionAnchoringType.Forward : PositionAnchoringType.None;
			// Start and End keep anchor and active order, so Start can lie after End for a
			// backward selection.
			this.StartPosition = new CaretPosition(selection.AnchoredPosition, anchoringType);
			this.EndPosition = new CaretPosition(selection.ActivePosition, anchoringType);

			this.Mode = selection.Mode;
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.StartPosition.Dispose();
			this.EndPosition.Dispose();

			this.StartPosition = null;
			this.EndPosition = null;
		}
	}
}
