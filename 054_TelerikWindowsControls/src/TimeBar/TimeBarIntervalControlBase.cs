/*
 * Interval control that switches visual states for hover and drag selection and reports its own
 * period to the enclosing RadTimeBar. Entering sets MouseOver and sends the control's PeriodSpan,
 * coerced to the time bar period, as the hovered period. Leaving falls back to Pressed or Normal
 * according to IsDragSelected and clears the hovered period. The container sets IsDragSelected
 * during drags, and the property's change callback picks Pressed or Normal by the same rule.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.TimeBar
{
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Pressed", GroupName = "FocusStates")]
    public abstract class TimeBarIntervalControlBase : TimeIntervalControlBase
    {
        private const string MouseOverState = "MouseOver";
        private const string NormalState = "Normal";
        private const string PressedState = "Pressed";

        public static readonly DependencyProperty IsDragSelectedProperty = DependencyProperty.Register(
            "IsDragSelected",
            typeof(bool),
            typeof(TimeBarIntervalControlBase),
            new PropertyMetadata(OnIsDragSelectedPropertyChanged));

        /// <summary>
        /// Cached RadTimeBar ancestor; a null result is not cached, so the lookup is repeated on
        /// each access until an ancestor is found.
        /// </summary>
        private RadTimeBar owner;

        [Description("Gets or sets a value that indicates whether the TimeBarIntervalControlBase is part of a pending selection operation.")]
        public bool IsDragSelected
        {
            get { return (bool)this.GetValue(IsDragSelectedProperty); }
            set { this.SetValue(IsDragSelectedProperty, value); }
        }

        private RadTimeBar TimeBar
        {
            get
            {
                if (this.owner == null)
                {
                    this.owner = this.GetParent<RadTimeBar>();
                }

                return this.owner;
            }
        }

        protected virtual void OnIsDragSelectedChanged()
        {
            if (this.IsDragSelected)
            {
                VisualStateManager.GoToState(this, PressedState, true);
            }
            else
            {
                VisualStateManager.GoToState(this, NormalState, true);
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            VisualStateManager.GoToState(this, MouseOverState, true);

            if (this.TimeBar != null)
            {
                // DataContext must be a PeriodSpan here; both of its ends are coerced into the
                // time bar's PeriodStart to PeriodEnd range.
                var periodSpan = this.DataContext as PeriodSpan;
                var start = periodSpan.StartDate.CoerceToBounds(this.TimeBar.PeriodStart, this.TimeBar.PeriodEnd);
                var end = periodSpan.EndDate.CoerceToBounds(this.TimeBar.PeriodStart, this.TimeBar.PeriodEnd);
                var hoverPeriod = new SelectionRange<System.DateTime>?(new SelectionRange<System.DateTime>(start, end));

                this.TimeBar.ChangeHoveredPeriod(hoverPeriod);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // A control marked by a drag keeps its Pressed look after the pointer leaves instead
            // of returning to Normal.
            if (this.IsDragSelected)
            {
                VisualStateManager.GoToState(this, PressedState, true);
            }
            else
            {
                VisualStateManager.GoToState(this, NormalState, true);
            }

            if (this.TimeBar != null)
            {
                // Sends null where OnMouseEnter sent a range, so the hovered period set on entry
                // is withdrawn.
                this.TimeBar.ChangeHoveredPeriod(null);
            }
        }

        private static void OnIsDragSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TimeBarIntervalControlBase).OnIsDragSelectedChanged();
        }
    }
}
