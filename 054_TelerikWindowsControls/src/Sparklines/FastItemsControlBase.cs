using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Sparklines
{
    /// <summary>
    /// Represents a light-weight items control.
    /// </summary>
    public abstract class FastItemsControlBase : Control
    {
        /// <summary>
        /// Name of the template part that hosts the item panel; the template must supply a Border
        /// under this name.
        /// </summary>
        private const string ControlRootPartName = "PART_ControlRoot";

        /// <summary>
        /// Registers the default style key so the theme style for this type is picked up.
        /// </summary>
        static FastItemsControlBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FastItemsControlBase), new FrameworkPropertyMetadata(typeof(FastItemsControlBase)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FastItemsControlBase"/> class.
        /// </summary>
        protected FastItemsControlBase()
        {
        }

        /// <summary>
        /// Gets the the control root template part.
        /// </summary>
        protected Border ControlRoot { get; private set; }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part lookup yields null when the template has no such Border, and derived
            // classes that use it without a check then fail.
            this.ControlRoot = this.GetTemplateChild(ControlRootPartName) as Border;
        }

        /// <summary>
        /// Hook for requesting a new layout pass of the hosted panel; the base type has no panel,
        /// so it does nothing.
        /// </summary>
        internal virtual void InvalidatePanel()
        {
        }

        /// <summary>
        /// Raises the E:System.Windows.FrameworkElement.Initialized event. This method is
        /// invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true
        /// internally.
        /// </summary>
        /// <param name="e">The RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Keeps the theme lookup keyed to the base type, so every derived control shares one
            // default style.
            StyleManager.SetDefaultStyleKey(this, typeof(FastItemsControlBase));
        }
    }
}
