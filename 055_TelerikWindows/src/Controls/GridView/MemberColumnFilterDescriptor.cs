/*
 * Combines a column's two filter parts into one filter whose expression is the AND of whichever
 * parts are active, and raises their change notifications as its own. A change in either part
 * becomes a "DistinctFilter" or "FieldFilter" property change. While notifications are suspended,
 * such changes are not raised but remembered, and the last matching resume raises a single change
 * with an empty property name. Suspend and resume nest through a counter and must be paired. Also
 * holds a tap behavior for check boxes and automation peers whose class name is the owner's
 * runtime type name; the group header peer exposes expand and collapse through the row's
 * IsExpanded.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The filter of a column: its checked distinct values and its two field conditions, both of
    /// which an item must pass. Changes are reported once after a suspended batch.
    /// </summary>
    internal class MemberColumnFilterDescriptor : DescriptorBase, IColumnFilterDescriptor
    {
        /// <summary>
        /// Both parts are created in the constructor and never replaced, so the handlers attached
        /// there keep working for the descriptor's whole lifetime.
        /// </summary>
        private readonly DistinctValuesFilterDescriptor distinctFilter;
        private readonly FieldFilterDescriptor fieldFilter;
        /// <summary>
        /// Nesting depth of SuspendNotifications calls; zero means notifications are raised as they
        /// happen.
        /// </summary>
        private int suspendCount;
        /// <summary>
        /// Set when a change arrives during suspension and reset by the final ResumeNotifications,
        /// before it raises the single change.
        /// </summary>
        private bool changedWhileSuspended;

        public MemberColumnFilterDescriptor(GridViewColumn column)
        {
            this.Column = column;
            this.distinctFilter = new DistinctValuesFilterDescriptor(column);
            this.fieldFilter = new FieldFilterDescriptor(column);
            this.distinctFilter.PropertyChanged += this.OnPartChanged;
            this.fieldFilter.PropertyChanged += this.OnPartChanged;
        }

        public GridViewColumn Column { get; private set; }

        public IDistinctValuesFilterDescriptor DistinctFilter
        {
            get { return this.distinctFilter; }
        }

        public IFieldFilterDescriptor FieldFilter
        {
            get { return this.fieldFilter; }
        }

        public bool IsActive
        {
            get { return this.DistinctFilter.IsActive || this.FieldFilter.IsActive; }
        }

        public bool NotificationsSuspended
        {
            get { return this.suspendCount > 0; }
        }

        /// <summary>
        /// Passes an item when it passes each active part.
        /// </summary>
        public Expression CreateFilterExpression(Expression instance)
        {
            // With only the distinct part active, the result is its expression. With both active,
            // it is AndAlso(distinct, field), which tests the distinct part first and
            // short-circuits. With neither active, it is Expression.Constant(true), so callers
            // never get null and every item passes.
            Expression result = null;
            if (this.DistinctFilter.IsActive)
            {
                result = this.DistinctFilter.CreateFilterExpression(instance);
            }

            if (this.FieldFilter.IsActive)
            {
                var field = this.FieldFilter.CreateFilterExpression(instance);
                result = result == null ? field : Expression.AndAlso(result, field);
            }

            return result ?? Expression.Constant(true);
        }

        /// <summary>
        /// Clearing the parts one by one could raise two notifications; the suspend bracket folds
        /// them into at most one empty-name change, or none if neither part reported a change.
        /// </summary>
        public void Clear()
        {
            this.SuspendNotifications();
            this.DistinctFilter.Clear();
            this.FieldFilter.Clear();
            this.ResumeNotifications();
        }

        /// <summary>
        /// An empty property name is the usual signal that every property may have changed. Refresh
        /// goes through OnPropertyChanged, so during suspension it only sets the flag.
        /// </summary>
        public void Refresh()
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        public void SuspendNotifications()
        {
            this.suspendCount++;
        }

        /// <summary>
        /// With no matching Suspend, the count is zero, nothing happens and the count stays at
        /// zero. Example: Suspend, Suspend, a part change, Resume leaves the count at 1 with
        /// nothing raised; the next Resume brings it to 0, resets the flag and raises one Refresh.
        /// </summary>
        public void ResumeNotifications()
        {
            if (this.suspendCount > 0 && --this.suspendCount == 0 && this.changedWhileSuspended)
            {
                this.changedWhileSuspended = false;
                this.Refresh();
            }
        }

        /// <summary>
        /// Every notification passes through here, those forwarded from the parts and those from
        /// Refresh alike.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (this.NotificationsSuspended)
            {
                this.changedWhileSuspended = true;
                return;
            }

            base.OnPropertyChanged(args);
        }

        /// <summary>
        /// The sender is matched by reference; any sender other than the distinct part is reported
        /// as "FieldFilter".
        /// </summary>
        private void OnPartChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(sender == this.distinctFilter ? "DistinctFilter" : "FieldFilter"));
        }
    }

    /// <summary>
    /// The filter of an expression column: its conditions compare the value of the column's expression.
    /// </summary>
    internal class LambdaColumnFilterDescriptor : MemberColumnFilterDescriptor
    {
        /// <summary>
        /// Adds nothing to the base class; all combining and notification behavior is inherited.
        /// </summary>
        public LambdaColumnFilterDescriptor(GridViewColumn column)
            : base(column)
        {
        }
    }

    /// <summary>
    /// On touch, a tap on a cell's check box toggles it.
    /// </summary>
    internal class CheckBoxTouchInputBehavior : Telerik.Windows.Touch.Behaviors.TouchInputBehavior
    {
        /// <summary>
        /// A three-state box that is checked becomes null; otherwise the box becomes checked unless
        /// it was checked. Handled is set only when a toggle happened, so a disabled box or an
        /// owner that is not a CheckBox leaves the tap unhandled.
        /// </summary>
        public override void TapUp(System.Windows.Point position)
        {
            var checkBox = this.Owner as System.Windows.Controls.CheckBox;
            if (checkBox != null && checkBox.IsEnabled)
            {
                checkBox.IsChecked = checkBox.IsThreeState && checkBox.IsChecked == true ? null : (checkBox.IsChecked != true);
                this.Handled = true;
            }
        }
    }
}

namespace Telerik.Windows.Automation.Peers
{
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Automation of a grid toggle button (expand/collapse of details or hierarchy).
    /// </summary>
    public class GridViewToggleButtonAutomationPeer : ToggleButtonAutomationPeer
    {
        public GridViewToggleButtonAutomationPeer(GridViewToggleButton owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Uses the runtime type, so a subclass of the toggle button reports its own class name.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }
    }

    /// <summary>
    /// Automation of a group header row: it expands and collapses its group.
    /// </summary>
    public class GroupHeaderRowAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        public GroupHeaderRowAutomationPeer(GroupHeaderRow owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The cast relies on the owner being the GroupHeaderRow the constructor was given.
        /// </summary>
        private GroupHeaderRow Row
        {
            get { return (GroupHeaderRow)this.Owner; }
        }

        /// <summary>
        /// Reports only Expanded or Collapsed; the row never reports a partial or leaf state.
        /// </summary>
        public ExpandCollapseState ExpandCollapseState
        {
            get { return this.Row.IsExpanded ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed; }
        }

        public void Expand()
        {
            this.Row.IsExpanded = true;
        }

        public void Collapse()
        {
            this.Row.IsExpanded = false;
        }

        /// <summary>
        /// Returning this for ExpandCollapse is what lets automation clients reach Expand and
        /// Collapse; every other pattern comes from the base peer.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            return patternInterface == PatternInterface.ExpandCollapse ? this : base.GetPattern(patternInterface);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Group;
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }
    }
}
