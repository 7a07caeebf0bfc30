using System;
using System.Windows.Input;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	/// <summary>
	/// Event arguments for the PreviewCodeEditorMouseButtonEvent event.
	/// </summary>
	public class PreviewCodeEditorMouseButtonEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the original <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> for the event.
		/// </summary>
		/// <value>
		/// The original <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> for the event.
		/// </value>
		public MouseButtonEventArgs OriginalArgs { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="PreviewCodeEditorMouseButtonEventArgs"/> class.
		/// </summary>
		/// <param name="originalArgs">The original <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> for the event.</param>
		public PreviewCodeEditorMouseButtonEventArgs(MouseButtonEventArgs originalArgs)
		{
			if (originalArgs == null)
			{
				throw new ArgumentNullException("originalArgs");
			}

			this.OriginalArgs = originalArgs;
		}
	}
}
