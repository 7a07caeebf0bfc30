/*
 * Turns mouse and touch input into item selection. In any mode other than Extended, a press
 * selects the item under the point through the owning RadTimeline. In Extended mode a press starts
 * a rubber-band drag. Each move shows the SelectionRegion, marks the containers inside the
 * rectangle as selected and tracks them in pendingContainers. For the mouse, release ends the drag
 * and the resulting capture loss commits the selection; for touch, OnTapUp does both. Touch input
 * arrives through a TimelineTouchableElement that is registered when the control loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Input;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls.Timeline
{
	/// <summary>
	/// Represents the Control that arranges Items in a virtualized horizontal StackPanel.
	/// </summary>
	public class TimelineItemContainer : ExpandableHeaderedItemsContainer
	{
		/// <summary>
		/// Identifies <see cref="SelectionRegionControlProperty"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectionRegionControlProperty = DependencyPropertyExtensions.Register(
			"SelectionRegionControl",
			typeof(SelectionRegion),
			typeof(TimelineItemContainer),
			new PropertyMetadata(null)); 

		/// <summary>
		/// Containers marked selected during the current drag, so that later moves can unmark those
		/// that leave the rectangle; cleared once the extended selection is committed.
		/// </summary>
		private readonly IList<TimelineItemControlBase> pendingContainers;
		/// <summary>
		/// Origin of the selection rectangle; when it equals the release point, the gesture counts
		/// as a click.
		/// </summary>
		private Point dragStart;
		private RadTimeline owner;
		/// <summary>
		/// Ensures the existing selection is cleared at most once per drag; DragStart resets it.
		/// </summary>
		private bool selectedItemsStateCleared;
		/// <summary>
		/// Set only when an Extended-mode press captures the mouse, so that OnLostMouseCapture
		/// commits the selection for that capture alone.
		/// </summary>
		private bool isMouseCaptured;

		static TimelineItemContainer()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineItemContainer), new FrameworkPropertyMetadata(typeof(TimelineItemContainer))); 
		}

		/// <summary>
		/// Initializes a new instance of the TimelineItemContainer class.
		/// </summary>
		public TimelineItemContainer()
		{
			this.pendingContainers = new List<TimelineItemControlBase>();
			this.Loaded += new RoutedEventHandler(this.TimeLineItemContainerLoaded);
		}

		/// <summary>
		/// Gets or sets the selection region control.
		/// </summary>
		/// <value>The selection region control.</value>
		public SelectionRegion SelectionRegionControl
		{
			get { return (SelectionRegion)this.GetValue(SelectionRegionControlProperty); }
			set { this.SetValue(SelectionRegionControlProperty, value); }
		}

		internal RadTimeline Timeline
		{
			// Finds the nearest RadTimeline ancestor on first use and caches it; while none is
			// found the lookup repeats on each call and the result is null.
			get
			{
				if (this.owner == null)
				{
					this.owner = this.GetParent<RadTimeline>();
				}
				return this.owner;
			}
		}

		private static bool IsShortcutKeyDown
		{
			get { return KeyboardModifiers.IsShortcutKeyDown; }
		}

		private bool IsDragging { get; set; }

		private bool IsSelectionEnabled
		{
			get
			{
				return this.Timeline != null && this.Timeline.IsSelectionEnabled;
			}
		}

		private SelectionMode SelectionMode
		{
			get
			{
				if (this.Timeline != null)
				{
					return this.Timeline.SelectionMode;
				}
				// With no owning timeline, single selection is assumed.
				return SelectionMode.Single;
			}
		}

		internal void OnTapDown(Point position)
		{
			this.DragStart(position);
		}

		internal void OnTapMove(Point position)
		{
			this.DragMove(position);
		}

		internal void OnTapUp(Point position)
		{
			// Touch has no mouse capture, so a tap up ends the drag and commits the extended
			// selection directly.
			this.DragEnd();
			this.CompleteExtendedSelection(position);
		}

		/// <summary>
		/// Creates or identifies the element that is used to display the given item. 
		/// Overridden in order to return TimelineItemControl derived class
		/// </summary>
		/// <returns>The element that is used to display the given item.</returns>
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new TimelineItemGroupControl();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(TimelineItemContainer));
		}

		/// <summary>
		/// Creates AutomationPeer (<see cref="System.Windows.Automation.Peers.UIElementAutomationPeer"/>)
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TimelineItemContainerAutomationPeer(this);
		}

		/// <summary>
		/// Prepares the specified element to display the specified item.
		/// </summary>
		/// <param name="element">Element used to display the specified item.</param>
		/// <param name="item">Specified item.</param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);

			StyleManager.SetThemeFromParent(element, this);
		}

		/// <summary>
		/// <para>Invoked before the <see cref="E:System.Windows.Controls.Control.MouseLeftButtonDown"/> event occurs if none of the 
        /// children was clicked.</para>
		/// </summary>
		/// <param name="e">The event data for the <see cref="E:System.Windows.Controls.Control.MouseLeftButtonDown"/> event. 
        /// The event data reports that neither <see cref="P:System.Windows.Controls.Control.Button.Left"/> button was pressed.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			this.DragStart(e.GetPosition(this));
			// Capturing keeps move and up events coming when the pointer leaves the control;
			// releasing the capture later triggers the commit.
			if (this.SelectionMode == SelectionMode.Extended)
			{
				this.isMouseCaptured = true;
				this.CaptureMouse();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			this.DragMove(e.GetPosition(this));
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			this.DragEnd();
			// Releasing capture raises LostMouseCapture, which commits the extended selection at
			// the release point.
			this.ReleaseMouseCapture();
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			base.OnLostMouseCapture(e);
			// Capture can also be lost for other reasons; the selection is then committed at the
			// current pointer position.
			if (this.isMouseCaptured)
			{
				this.isMouseCaptured = false;
				this.CompleteExtendedSelection(e.GetPosition(this));
			}
		}

		private static IEnumerable<TimelineItemControlBase> GetSelectedChildren(Point dragStartPoint, Point dragEndPoint, UIElement subtree)
		{
			IEnumerable<TimelineItemControlBase> result = VisualTreeHelperExtensions.GetElementsInHostCoordinates<TimelineItemControlBase>(subtree, new Rect(dragStartPoint, dragEndPoint));
			// Hit tests the rectangle spanned by the two points inside the items panel; Distinct
			// keeps each container once.
			return result.Distinct<TimelineItemControlBase>();
		}

		private static IEnumerable<TimelineItemControlBase> GetSelectedChildren(Point point, UIElement subtree)
		{
			IEnumerable<TimelineItemControlBase> result = VisualTreeHelperExtensions.GetElementsInHostCoordinates<TimelineItemControlBase>(subtree, point);
			return result.Distinct<TimelineItemControlBase>();
		}

		private void DragStart(Point position)
		{
			if (!this.IsSelectionEnabled)
			{
				return;
			}

			// Extended mode only records the origin here, while other modes select immediately on
			// press.
			if (this.SelectionMode == SelectionMode.Extended)
			{
				this.IsDragging = true;
				this.dragStart = position;
				this.selectedItemsStateCleared = false;
			}
			else
			{
				Point currentMousePosition = position;
				this.ChangeSelection(currentMousePosition);
			}
		}

		private void DragMove(Point position)
		{
			// Moves with no drag in progress, or at the origin itself, give no rectangle and are
			// ignored.
			if (!this.IsSelectionEnabled || !this.IsDragging || this.dragStart == position)
			{
				return;
			}

			var panel = this.GetItemsPanel();
			IEnumerable<TimelineItemControlBase> selectedContainers = null;

			this.ShowSelectionRegion(this.dragStart, position);
			// On the first move of a drag the existing selection is dropped, unless the shortcut
			// key is held, in which case the drag adds to it.
			this.ClearSelectedItemsState();
			selectedContainers = GetSelectedChildren(this.dragStart, position, panel);

			var containers = this.pendingContainers;
			// The loop runs backwards because it removes entries from the same list it walks.
			for (int i = containers.Count - 1; i >= 0; i--)
			{
				var container = containers[i];
				if (!selectedContainers.Contains(container))
				{
					container.IsSelected = false;
					containers.Remove(container);
				}
			}

			foreach (TimelineItemControlBase hitChild in selectedContainers)
			{
				// Containers that were already selected, for example ones kept through the
				// shortcut key, are not added to the pending list, so moving away from them does
				// not deselect them.
				if (!hitChild.IsSelected)
				{
					hitChild.IsSelected = true;
					this.pendingContainers.Add(hitChild);
				}
			}
		}

		private void DragEnd()
		{
			this.IsDragging = false;
			this.HideSelectionRegion();
		}

		private void CompleteExtendedSelection(Point position)
		{
			if (!this.IsSelectionEnabled || this.SelectionMode != SelectionMode.Extended)
			{
				return;
			}

			this.ChangeExtendedSelection(position);
			// Clearing the pending list here ensures the next drag does not deselect containers
			// from this one.
			this.pendingContainers.Clear();
		}

		private void ClearSelectedItemsState()
		{
			if (!this.selectedItemsStateCleared)
			{
				this.selectedItemsStateCleared = true;
				if (!IsShortcutKeyDown)
				{
					foreach (TimelineDataItem selectedItem in this.Timeline.SelectedTimelineItems)
					{
						selectedItem.IsSelected = false;
					}
				}
			}
		}

		private void ChangeSelection(Point currentMousePosition)
		{
			UIElement panel = this.GetItemsPanel();
			IEnumerable<TimelineItemControlBase> containers = GetSelectedChildren(currentMousePosition, panel);

			TimelineItemControlBase selectedContainer = null;
			// Only the first container hit at the point is used; when nothing is hit, null is
			// passed on to the timeline.
			if (containers.Count() > 0)
			{
				selectedContainer = containers.ElementAt(0);
			}
			
			this.Timeline.ChangeSelection(selectedContainer);
		}

		private void ChangeExtendedSelection(Point currentMousePosition)
		{
			// A release at the press point is handled as a single-point click.
			if (this.dragStart == currentMousePosition)
			{
				this.ChangeSelection(currentMousePosition);
				return;
			}

			IEnumerable<TimelineItemControlBase> containers = GetSelectedChildren(this.dragStart, currentMousePosition, this.GetItemsPanel());
			this.Timeline.ChangeExtendedSelection(containers);
		}

		private void ShowSelectionRegion(Point origin, Point current)
		{
			if (this.SelectionRegionControl != null)
			{
				this.SelectionRegionControl.Visibility = Visibility.Visible;
				this.SelectionRegionControl.OriginPoint = origin;
				this.SelectionRegionControl.CurrentPoint = current;
			}
		}

		private void HideSelectionRegion()
		{
			if (this.SelectionRegionControl != null)
			{
				this.SelectionRegionControl.Visibility = Visibility.Collapsed;
			}
		}

		private void TimeLineItemContainerLoaded(object sender, RoutedEventArgs e)
		{
			this.RegisterTouch();
		}

		private void RegisterTouch()
		{
			// A touchable element is registered only while touch support is enabled.
			if (TouchManager.IsTouchEnabled)
			{
				TimelineTouchableElement element = new TimelineTouchableElement(this);
				TouchManager.RegisterTouchableElement(element);
			}
		}
	}
}
