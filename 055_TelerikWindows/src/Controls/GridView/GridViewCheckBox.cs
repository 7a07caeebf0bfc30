/*
 * A lightweight check box for grid cells that shows a nullable checked state only through visual
 * states in the CheckStates group. A change to IsChecked or IsThreeState, and each template
 * application, calls UpdateVisualState. That call maps true, false and null to Checked, Unchecked
 * and Indeterminate. Template application switches without transitions so the first state appears
 * at once, while property changes animate. The control is not a tab stop and gets its default
 * style through both the framework key and StyleManager.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.GridView
{
    [TemplateVisualState(Name = GridViewCheckBox.StateUnchecked, GroupName = GridViewCheckBox.GroupCheck)]
    [TemplateVisualState(Name = GridViewCheckBox.StateChecked, GroupName = GridViewCheckBox.GroupCheck)]
    [TemplateVisualState(Name = GridViewCheckBox.StateIndeterminate, GroupName = GridViewCheckBox.GroupCheck)]
    public class GridViewCheckBox : Control
    {
        /// <summary>
        /// These names must match the states defined in the control template. The
        /// TemplateVisualState attributes on the class declare the same names.
        /// </summary>
        internal const string GroupCheck = "CheckStates";
        internal const string StateChecked = "Checked";
        internal const string StateIndeterminate = "Indeterminate";
        internal const string StateUnchecked = "Unchecked";

        /// <summary>
        /// Within this class, a change of IsThreeState only refreshes the visual state.
        /// ChangeVisualState reads IsChecked alone.
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState",
            typeof(bool), typeof(GridViewCheckBox), new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Defaults to false, so a new box shows Unchecked.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked",
            typeof(bool?), typeof(GridViewCheckBox), new PropertyMetadata(false, OnIsCheckedChanged));

        /// <summary>
        /// Indicates whether to use three State checking states
        /// </summary>
        public bool IsThreeState
        {
            get
            {
                return (bool)this.GetValue(GridViewCheckBox.IsThreeStateProperty);
            }
            set
            {
                this.SetValue(GridViewCheckBox.IsThreeStateProperty, value);
            }
        }

        /// <summary>
        /// Indicates whether the check state is checked 
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(NullableBoolConverter))]
        public bool? IsChecked
        {
            get
            {
                return this.GetValue(GridViewCheckBox.IsCheckedProperty) as bool?;
            }
            set
            {
                this.SetValue(GridViewCheckBox.IsCheckedProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the GridViewCheckBox class.
        /// </summary>
        public GridViewCheckBox()
        {
            TelerikLicense.Verify(this);
            this.IsTabStop = false;
        }

        /// <summary>
        /// Initializes static members of the GridViewCheckBox class.
        /// </summary>
        static GridViewCheckBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewCheckBox),
                new FrameworkPropertyMetadata(typeof(GridViewCheckBox)));
        }

        /// <summary>
        /// Handles the Initialized event.
        /// </summary>
        /// <param name="e">An Initialized EventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewCheckBox));
        }

        /// <summary>
        /// When overridden in a derived class, gets called anytime the Template property changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Runs without transitions so the state matches IsChecked immediately once the
            // template's state groups exist.
            this.UpdateVisualState(false);
        }

        /// <summary>
        /// This is the single entry point used by both property callbacks and by OnApplyTemplate.
        /// It forwards to ChangeVisualState.
        /// </summary>
        internal void UpdateVisualState(bool useTransitions)
        {
            this.ChangeVisualState(useTransitions);
        }

        internal void ChangeVisualState(bool useTransitions)
        {
            bool? state = this.IsChecked;
            if (state == true)
            {
                this.GoToState(useTransitions, StateChecked);
            }
            else if (state == false)
            {
                this.GoToState(useTransitions, StateUnchecked);
            }
            else
            {
                // GoToState returns false when the template has no Indeterminate state, for
                // example a template with only Checked and Unchecked. A null value then falls back
                // to Unchecked.
                if (!this.GoToState(useTransitions, StateIndeterminate))
                {
                    //// Go to unchecked if the indeterminate state is missing
                    this.GoToState(useTransitions, StateUnchecked);
                }
            }
        }

        internal bool GoToState(bool useTransitions, string stateName)
        {
            return VisualStateManager.GoToState(this, stateName, useTransitions);
        }

        /// <summary>
        /// Uses transitions because the change happens while the control is already displayed. The
        /// property is registered on this type, so the sender is a GridViewCheckBox or a subclass.
        /// </summary>
        private static void OnIsCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            GridViewCheckBox gridViewCheckBox = sender as GridViewCheckBox;
            gridViewCheckBox.UpdateVisualState(true);
        }

        /// <summary>
        /// This is the change callback for IsThreeState. Like the IsChecked callback, it only
        /// refreshes the visual state with transitions.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            GridViewCheckBox gridViewCheckBox = sender as GridViewCheckBox;
            gridViewCheckBox.UpdateVisualState(true);
        }

        /// <summary>
        /// Creates GridViewCheckBoxAutomationPeer as the automation peer for GridViewCheckBox.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies the check-box-specific automation peer to UI automation clients.
            return new GridViewCheckBoxAutomationPeer(this);
        }
    }
}
