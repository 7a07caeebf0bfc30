/*
 * Groups eight margin collections for a code editor, four for the fixed sides and four for the
 * scrollable sides, and exposes each through its own read-only property. The constructor creates
 * every collection and registers all eight in one set. UpdateUI and ClearAll then reach each
 * collection by looping over that set instead of naming them.
 */
using System.Collections.Generic;

namespace Telerik.Windows.Controls.CodeEditor.UI.Margins
{
	public class CodeEditorMargins
	{
		/// <summary>
		/// Holds the same eight collections as the fields below. It is filled once by
		/// InitMarginsSet and only enumerated after that. A HashSet does not enumerate in
		/// declaration order, so no code should rely on which side is updated or cleared first.
		/// </summary>
		readonly HashSet<CodeEditorMarginsCollection> margins;
		readonly CodeEditorMarginsCollection left;
		readonly CodeEditorMarginsCollection right;
		readonly CodeEditorMarginsCollection top;
		readonly CodeEditorMarginsCollection bottom;
		readonly CodeEditorMarginsCollection scrollableLeft;
		readonly CodeEditorMarginsCollection scrollableRight;
		readonly CodeEditorMarginsCollection scrollableTop;
		readonly CodeEditorMarginsCollection scrollableBottom;

		public CodeEditorMarginsCollection Left
		{
			get
			{
				return this.left;
			}
		}

		public CodeEditorMarginsCollection Right
		{
			get
			{
				return this.right;
			}
		}

		public CodeEditorMarginsCollection Top
		{
			get
			{
				return this.top;
			}
		}

		public CodeEditorMarginsCollection Bottom
		{
			get
			{
				return this.bottom;
			}
		}

		public CodeEditorMarginsCollection ScrollableLeft
		{
			get
			{
				return this.scrollableLeft;
			}
		}

		public CodeEditorMarginsCollection ScrollableRight
		{
			get
			{
				return this.scrollableRight;
			}
		}

		public CodeEditorMarginsCollection ScrollableTop
		{
			get
			{
				return this.scrollableTop;
			}
		}

		public CodeEditorMarginsCollection ScrollableBottom
		{
			get
			{
				return this.scrollableBottom;
			}
		}

		/// <summary>
		/// The set must exist before InitMarginsSet runs, and this order of statements ensures
		/// that.
		/// </summary>
		internal CodeEditorMargins()
		{
			this.left = new CodeEditorMarginsCollection();
			this.right = new CodeEditorMarginsCollection();
			this.top = new CodeEditorMarginsCollection();
			this.bottom = new CodeEditorMarginsCollection();

			this.scrollableLeft = new CodeEditorMarginsCollection();
			this.scrollableRight = new CodeEditorMarginsCollection();
			this.scrollableTop = new CodeEditorMarginsCollection();
			this.scrollableBottom = new CodeEditorMarginsCollection();
			this.margins = new HashSet<CodeEditorMarginsCollection>();

			this.InitMarginsSet();
		}

		void InitMarginsSet()
		{
			this.margins.Add(this.left);
			this.margins.Add(this.right);
			this.margins.Add(this.top);
			this.margins.Add(this.bottom);
			this.margins.Add(this.scrollableLeft);
			this.margins.Add(this.scrollableRight);
			this.margins.Add(this.scrollableTop);
			this.margins.Add(this.scrollableBottom);
		}

		/// <summary>
		/// Forwards one update context to each of the eight collections.
		/// </summary>
		public void UpdateUI(UIUpdateContext updateContext)
		{
			foreach (CodeEditorMarginsCollection margin in this.margins)
			{
				margin.UpdateUI(updateContext);
			}
		}

		public void ClearAll()
		{
			foreach (CodeEditorMarginsCollection margin in this.margins)
			{
				margin.Clear();
			}
		}
	}
}
