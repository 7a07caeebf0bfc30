/*
 * Right-clicking inside a RadTreeView selects the tree item that contains the clicked element.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
	public class SelectTreeItemOnMouseRightButtonDown : Behavior<RadTreeView>
	{
		/// <summary>
		/// Kept in one static field so that AddHandler and RemoveHandler receive the same delegate
		/// instance.
		/// </summary>
		public static readonly MouseButtonEventHandler MouseRightButtonDownEventHandler;

		static SelectTreeItemOnMouseRightButtonDown()
		{
			MouseRightButtonDownEventHandler = OnMouseRightButtonDown;
		}

		protected override void OnAttached()
		{
			// Passing true makes the handler run even when the tree or an item has already marked
			// the event handled.
			AssociatedObject.AddHandler(UIElement.MouseRightButtonDownEvent, MouseRightButtonDownEventHandler, true);
		}

		protected override void OnDetaching()
		{
			AssociatedObject.RemoveHandler(UIElement.MouseRightButtonDownEvent, MouseRightButtonDownEventHandler);
		}

		private static void OnMouseRightButtonDown(object sender, MouseButtonEventArgs eventArgs)
		{
			var originalSource = eventArgs.OriginalSource as UIElement;
			if (originalSource != null)
			{
				var treeItem = originalSource.ParentOfType<RadTreeViewItem>();
				if (treeItem != null)
				{
					treeItem.IsSelected = true;
				}
			}
		}
	}
}
