/*
 * A cell that stands for one group descriptor, held as its DataContext, and reports user actions
 * by raising the bubbling RequestGroupActionEvent. Clicking the template's close button requests
 * Ungroup. A left mouse press released while the pointer is still over the cell, or a touch tap
 * handled by the attached touch behavior, requests Sort when the ancestor GridViewDataControl
 * allows sorting groups. Visual states show mouse-over in CommonStates and the sort direction in
 * its own group.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Touch.Behaviors;

namespace Telerik.Windows.Controls.GridView
{
    [TemplatePart(Name = GridViewGroupPanelCell.CloseButtonPartName, Type = typeof(ButtonBase))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = GridViewGroupPanelCell.SortStateNames.Descending, GroupName = "SortDirection")]
    [TemplateVisualState(Name = GridViewGroupPanelCell.SortStateNames.None, GroupName = "SortDirection")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]

    [TemplateVisualState(Name = GridViewGroupPanelCell.SortStateNames.Ascending, GroupName = "SortDirection")]
    public class GridViewGroupPanelCell : ContentControl
    {
        private const string CloseButtonPartName = "PART_CloseButton";

        internal static class SortStateNames
        {
            internal const string Ascending = "Ascending";
            internal const string Descending = "Descending";
            internal const string None = "None";
        }

        /// <summary>
        /// Set on a left press, then kept true only while moves with the left button down stay
        /// inside the cell's bounds. RequestSortIfNeeded reads it on release.
        /// </summary>
        private bool isPressed = false;

        /// <summary>
        /// The type is nullable so that null can show the None state. The default is Ascending.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register("SortDirection", typeof(ListSortDirection?), typeof(GridViewGroupPanelCell), new PropertyMetadata(ListSortDirection.Ascending, OnSortDirectionChanged));

        /// <summary>
        /// Bubbles up from the cell so an ancestor can handle ungroup and sort requests. The event
        /// args carry the group descriptor and the request type.
        /// </summary>
        internal static readonly RoutedEvent RequestGroupActionEvent = EventManager.RegisterRoutedEvent("RequestGroupActionEvent", RoutingStrategy.Bubble, typeof(EventHandler<RequestGroupActionEventArgs>), typeof(GridViewGroupPanelCell));

        internal IGroupDescriptor GroupDescriptor
        {
            get
            {
                // The DataContext must be an IGroupDescriptor. The hard cast throws
                // InvalidCastException for any other non-null object.
                return (IGroupDescriptor)this.DataContext;
            }
        }

        public ListSortDirection? SortDirection
        {
            get
            {
                return (ListSortDirection?)this.GetValue(SortDirectionProperty);
            }
            set
            {
                this.SetValue(SortDirectionProperty, value);
            }
        }

        internal void RaiseRequestGroupAction(GroupingActionRequestType requestType)
        {
            RequestGroupActionEventArgs eventArgs = new RequestGroupActionEventArgs(this.GroupDescriptor, requestType);
            eventArgs.RoutedEvent = GridViewGroupPanelCell.RequestGroupActionEvent;
            this.RaiseEvent(eventArgs);
        }

        public GridViewGroupPanelCell()
        {
            this.IsTabStop = false;

            // Sends touch taps to GridViewGroupPanelCellTouchInputBehavior, which sets IsTapped
            // and triggers sort requests.
            TouchInteraction.SetBehavior(this, new GridViewGroupPanelCellTouchInputBehavior());
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Button closeButton = this.GetTemplateChild(GridViewGroupPanelCell.CloseButtonPartName) as Button;
            if (closeButton != null)
            {
                // The part is looked up by name and cast to Button, so a part of any other type is
                // ignored. Each template application subscribes the button it finds.
                closeButton.Click += this.OnCloseButtonClick;
                closeButton.IsTabStop = false;
            }

            this.ChangeVisualState(false);
        }

        static GridViewGroupPanelCell()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewGroupPanelCell), new FrameworkPropertyMetadata(typeof(GridViewGroupPanelCell)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewGroupPanelCell));
        }

        private static void OnSortDirectionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewGroupPanelCell cell = (GridViewGroupPanelCell)sender;
            // Runs without transitions, so a sort change updates the sort state at once.
            cell.ChangeVisualState(false);
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.RaiseRequestGroupAction(GroupingActionRequestType.Ungroup);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.isPressed = true;
            // Marked handled so that ancestor handlers not registered for handled events do not
            // react to this press.
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                bool isTouch = false;
                if (!isTouch)
                {
                    Rect bounds = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
                    // Example: in a 100 by 30 cell, dragging to (120, 10) clears isPressed, so the
                    // release will not sort. Dragging back inside sets it again.
                    this.isPressed = bounds.Contains(e.GetPosition(this));
                }
                else
                {
                    this.isPressed = false;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Sorting is decided on release rather than on press, so a drag that leaves the cell
            // cancels it.
            this.RequestSortIfNeeded();
            e.Handled = true;
            base.OnMouseLeftButtonUp(e);
        }

        internal void RequestSortIfNeeded()
        {
            // Either a mouse press or a touch tap qualifies. Because of the ancestor lookup, a
            // cell outside any GridViewDataControl never requests sorting.
            if (this.isPressed || this.IsTapped)
            {
                GridViewDataControl masterDataControl = this.ParentOfType<GridViewDataControl>();
                if (masterDataControl != null && masterDataControl.CanUserSortGroups)
                {
                    this.RaiseRequestGroupAction(GroupingActionRequestType.Sort);
                }
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.ChangeVisualState(true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Two independent state groups are set in turn, so mouse-over and sort direction can be
        /// shown at the same time.
        /// </summary>
        internal void ChangeVisualState(bool useTransitions)
        {
            // Common State Group
            if (this.IsMouseOver)
            {
                GridVisualStates.GoToState(this, useTransitions, "MouseOver");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Normal");
            }

            // SortDirection Group
            GridVisualStates.GoToState(this, useTransitions, this.SortDirectionVisualStateName);
        }

        internal string SortDirectionVisualStateName
        {
            get
            {
                // Null, or any value other than Ascending and Descending, maps to None.
                switch (this.SortDirection)
                {
                    case ListSortDirection.Ascending:
                        return SortStateNames.Ascending;
                    case ListSortDirection.Descending:
                        return SortStateNames.Descending;
                    default: 
                        return SortStateNames.None;
                }
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewGroupPanelCellAutomationPeer(this);
        }

        /// <summary>
        /// The touch behavior sets this between tap down and tap up.
        /// </summary>
        internal bool IsTapped { get; set; }
    }
}
