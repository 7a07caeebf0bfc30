using System;
using System.Windows.Input;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	/// <summary>
	/// Event arguments for the PreviewCodeEditorKeyEvent event.
	/// </summary>
	public class PreviewCodeEditorKeyEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the original <see cref="T:System.Windows.Input.KeyEventArgs"/> for the event.
		/// </summary>
		/// <value>
		/// The original <see cref="T:System.Windows.Input.KeyEventArgs"/> for the event.
		/// </value>
		public KeyEventArgs OriginalArgs { get; private set; }

		/// <summary>
		/// Gets the key that the user pressed
		/// </summary>
		public Key Key
		{
			get { return this.OriginalArgs.Key; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PreviewCodeEditorKeyEventArgs"/> class.
		/// </summary>
		/// <param name="originalArgs">The original <see cref="T:System.Windows.Input.KeyEventArgs"/> for the event.</param>
		public PreviewCodeEditorKeyEventArgs(KeyEventArgs originalArgs)
		{
			// The Key property reads straight from OriginalArgs, so null is rejected here rather
			// than on first access.
			if (originalArgs == null)
			{
				throw new ArgumentNullException("originalArgs");
			}

			this.OriginalArgs = originalArgs;
		}
	}
}
