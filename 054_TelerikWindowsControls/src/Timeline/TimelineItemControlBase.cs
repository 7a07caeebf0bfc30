using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Represents a item in a <see cref="RadTimeline"/>.
    /// </summary>
    [TemplateVisualState(Name = MouseOverState, GroupName = "FocusStates")]
    [TemplateVisualState(Name = NormalState, GroupName = "CommonStates")]
    [TemplateVisualState(Name = PressedState, GroupName = "FocusStates")]
    public abstract class TimelineItemControlBase : Control
    {
        #region MouseOver State Constants

        private const string MouseOverState = "MouseOver";

        #endregion

        #region Normal State Constants

        private const string NormalState = "Normal";

        #endregion

        #region Pressed State Constants

        private const string PressedState = "Pressed";

        #endregion

        /// <summary>
        /// Identifies the IsHovered dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHoveredProperty;

        /// <summary>
        /// Identifies the IsSelected dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyPropertyExtensions.Register("IsSelected", typeof(bool), typeof(TimelineItemControlBase), new PropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// Read-only, so only this class can set hover through the key; outside code can only read
        /// it.
        /// </summary>
        private static readonly DependencyPropertyKey IsHoveredPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("IsHovered", typeof(bool), typeof(TimelineItemControlBase), new PropertyMetadata(OnIsHoveredChanged));

        static TimelineItemControlBase()
        {
            // The public identifier must come from the key, so this assignment runs after the key
            // field is set up.
            IsHoveredProperty = IsHoveredPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the TimelineItemControlBase class.
        /// </summary>
        protected TimelineItemControlBase()
        {
            // Two-way binds IsSelected to the DataContext's IsSelected, so selection stays in step
            // with the data item. It has no effect if the DataContext has no such property.
            this.SetBinding(TimelineItemControlBase.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// Gets a value that indicates whether the mouse is over the TimelineItemControlBase.
        /// </summary>
        [System.ComponentModel.Description("Gets a value that indicates whether the mouse is over the TimelineItemControlBase.")]
        public bool IsHovered
        {
            get { return (bool)this.GetValue(IsHoveredProperty); }
            internal set { this.SetValue(IsHoveredPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the TimelineItemControlBase is selected.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets a value that indicates whether the TimelineItemControlBase is selected.")]
        public bool IsSelected
        {
            get { return (bool)this.GetValue(TimelineItemControlBase.IsSelectedProperty); }
            set { this.SetValue(TimelineItemControlBase.IsSelectedProperty, value); }
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Control.MouseEnter event occurs.
        /// </summary>
        /// <param name="e">Event data for the System.Windows.Input.Mouse.MouseEnter event.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Hover is set before the base handler runs, so MouseEnter subscribers already see
            // IsHovered as true.
            this.IsHovered = true;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Control.MouseLeave event occurs.
        /// </summary>
        /// <param name="e">Event data for the System.Windows.Input.Mouse.MouseLeave event.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.IsHovered = false;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Creates the <see cref="System.Windows.Automation.Peers.AutomationPeer" />
        /// for this control.
        /// </summary>
        /// <returns>A <see cref="TimelineItemControlBaseAutomationPeer" /> for this control.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TimelineItemControlBaseAutomationPeer(this);
        }

        /// <summary>
        /// Called when the IsHovered property changes.
        /// </summary>
        /// <param name="sender">The object that has changed the property.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnIsHoveredChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timelinePeriod = sender as TimelineItemControlBase;
            timelinePeriod.ToggleStates();
        }

        private static void OnIsSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timelinePeriod = sender as TimelineItemControlBase;
            timelinePeriod.ToggleStates();
        }

        /// <summary>
        /// Toggles the IsHovered and IsSelected states when the according property is changed.
        /// </summary>
        private void ToggleStates()
        {
            // Selected wins over hovered, so a selected item stays in the Pressed state while the
            // mouse passes over it.
            if (this.IsSelected)
            {
                VisualStateManager.GoToState(this, PressedState, true);
            }
            else if (this.IsHovered)
            {
                VisualStateManager.GoToState(this, MouseOverState, true);
            }
            else
            {
                VisualStateManager.GoToState(this, NormalState, true);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or
        /// internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest
        /// terms, this means the method is called just before a UI element displays in
        /// an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Visual states can be entered only once the template exists, so the current state is
            // applied again here.
            ToggleStates();
        }
    }
}
