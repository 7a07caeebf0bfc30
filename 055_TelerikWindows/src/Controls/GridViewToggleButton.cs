using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A specialized implementation of <see cref="ToggleButton"/> that displays arrows / Plus Minus buttons depending on the PresentationMode set.
    /// </summary>
    public class GridViewToggleButton : ToggleButton, ISupportInitialize
    {
        /// <summary>
        /// Identifies the <see cref="ArrowTemplate"/> dependency property.
        /// </summary>

        public static readonly DependencyProperty ArrowTemplateProperty = DependencyProperty.Register("ArrowTemplate", typeof(ControlTemplate), typeof(GridViewToggleButton), new PropertyMetadata(null, OnPresetnationTemplateChanged));


        /// <summary>
        /// Identifies the <see cref="PlusMinusTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlusMinusTemplateProperty =
            DependencyProperty.Register("PlusMinusTemplate", typeof(ControlTemplate), typeof(GridViewToggleButton), new PropertyMetadata(null, OnPresetnationTemplateChanged));

        /// <summary>
        /// Gets or sets the ControlTemplate used to display the arrow button.
        /// </summary>
        public ControlTemplate ArrowTemplate
        {
            get { return (ControlTemplate)GetValue(GridViewToggleButton.ArrowTemplateProperty); }
            set { this.SetValue(GridViewToggleButton.ArrowTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ControlTemplate used to display the plus minus button.
        /// </summary>
        public ControlTemplate PlusMinusTemplate
        {
            get { return (ControlTemplate)GetValue(GridViewToggleButton.PlusMinusTemplateProperty); }
            set { this.SetValue(GridViewToggleButton.PlusMinusTemplateProperty, value); }
        }

        /// <summary>
        /// Fires for changes to either template so the active template is reapplied when the
        /// template for the current mode is swapped.
        /// </summary>
        private static void OnPresetnationTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewToggleButton toggle = (GridViewToggleButton)d;
            toggle.OnPresentationModePropertyChanged();
        }

        /// <summary>
        /// Identifies the <see cref="PresentationMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PresentationModeProperty =
            DependencyProperty.Register("PresentationMode",typeof(GridViewToggleButtonPresentationMode), typeof(GridViewToggleButton), new PropertyMetadata(GridViewToggleButtonPresentationMode.PlusMinus, OnPresentationModePropertyChanged));

        /// <summary>
        /// Gets or sets which visual state of <see cref="GridViewToggleButton"/> to be shown on the screen
        /// </summary>
        public GridViewToggleButtonPresentationMode PresentationMode
        {
            get { return (GridViewToggleButtonPresentationMode)GetValue(GridViewToggleButton.PresentationModeProperty); }
            set { SetValue(GridViewToggleButton.PresentationModeProperty, value); }
        }

        private static void OnPresentationModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewToggleButton toggle = (GridViewToggleButton)d;
            toggle.OnPresentationModePropertyChanged();
        }

        /// <summary>
        /// PlusMinus uses PlusMinusTemplate; Arrow and any other value fall back to ArrowTemplate.
        /// </summary>
        private ControlTemplate ActiveTemplate
        {
            get
            {
                switch (this.PresentationMode)
                {
                    case GridViewToggleButtonPresentationMode.PlusMinus:
                        return this.PlusMinusTemplate;
                    case GridViewToggleButtonPresentationMode.Arrow:
                    default:
                        return this.ArrowTemplate;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewToggleButton"/> class.
        /// </summary>
        public GridViewToggleButton()
        {
        }

        /// <summary>
        /// Initializes the <see cref="GridViewToggleButton"/> class.
        /// </summary>
        static GridViewToggleButton()
        {
            // Default style key set for WPF theme lookup, together with StyleManager's key set on
            // initialization.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewToggleButton), new FrameworkPropertyMetadata(typeof(GridViewToggleButton)));
        }

        /// <summary>
        /// This method is called automatically to initialize the control. Do not call it manually or override.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Set after base initialization so StyleManager themes resolve this control's style by
            // this type.
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewToggleButton));
        }

        private void OnPresentationModePropertyChanged()
        {
            this.ApplyActiveTemplate();
        }

        /// <summary>
        /// A null active template is ignored, so the current Template stays in place rather than
        /// being cleared.
        /// </summary>
        private void ApplyActiveTemplate()
        {
            if (this.ActiveTemplate != null)
            {
                this.Template = this.ActiveTemplate;
                // Applied at once so the new visual tree exists without waiting for the next
                // layout pass.
                this.ApplyTemplate();
            }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        /// <summary>
        /// Reapplied when XAML initialization ends, because the template and mode properties can be
        /// set in any order while the control loads.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            this.ApplyActiveTemplate();
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to use for the <see cref="T:System.Windows.Controls.Primitives.ToggleButton"/> object.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewToggleButtonAutomationPeer(this);
        }
    }
}
