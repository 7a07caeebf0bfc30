using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls.TimeBar
{

    /// <summary>
    /// A control that shows if the indicated item is selected.
    /// </summary>
    public class SelectionVisibilityIndicator : Control
    {
        /// <summary>
        /// Identifies the VisibilityListener dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibilityListenerProperty = DependencyProperty.Register("VisibilityListener", typeof(Visibility), typeof(SelectionVisibilityIndicator), new PropertyMetadata(OnVisibilityListenerChanged));

        /// <summary>
        /// These names must match the visual states defined in the control template, or GoToState
        /// finds no state and the look does not change.
        /// </summary>
        private const string MouseOverState = "MouseOver";
        private const string NormalState = "Normal";

        /// <summary>
        /// Initializes static members of the <see cref="SelectionVisibilityIndicator"/> class.
        /// </summary>
        static SelectionVisibilityIndicator()
        {
            // Ties the default template lookup to this type instead of Control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionVisibilityIndicator), new FrameworkPropertyMetadata(typeof(SelectionVisibilityIndicator)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionVisibilityIndicator"/> class.
        /// </summary>
        public SelectionVisibilityIndicator()
        {
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a <see cref="SelectionThumbPreview"/> bound to this item is visible.
        /// </summary>
        /// <value>The value determines whether the bound <see cref="SelectionThumbPreview"/> is visible.</value>
        [Description("Gets or sets a value that indicates whether the SelectionVisibilityIndicator is visible.")]
        public Visibility VisibilityListener
        {
            get { return (Visibility)this.GetValue(VisibilityListenerProperty); }
            set { this.SetValue(VisibilityListenerProperty, value); }
        }

        /// <summary>
        /// The raise of the Initialized event.
        /// </summary>
        /// <param name="e">An EventArgs that contains no event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Applies the theme style for this type after the base initialization has run.
            StyleManager.SetDefaultStyleKey(this, typeof(SelectionVisibilityIndicator));
        }

        /// <summary>
        /// Method invoked when the mouse enters the control.
        /// </summary>
        /// <param name="e">The arguments of the event.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // The final argument asks for transitions to be used when the template defines them.
            VisualStateManager.GoToState(this, MouseOverState, true);
        }

        /// <summary>
        /// Method invoked when the mouse leaves the control.
        /// </summary>
        /// <param name="e">The arguments of the event.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            VisualStateManager.GoToState(this, NormalState, true);
        }

        /// <summary>
        /// Any change of the listened visibility resets the indicator to Normal, so a hover look
        /// does not stay behind after the bound preview shows or hides.
        /// </summary>
        private static void OnVisibilityListenerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on this type, so the cast is expected to succeed.
            SelectionVisibilityIndicator self = sender as SelectionVisibilityIndicator;
            VisualStateManager.GoToState(self, NormalState, true);
        }
    }
}
