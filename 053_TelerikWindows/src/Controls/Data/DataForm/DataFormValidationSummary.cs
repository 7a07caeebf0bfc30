using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>
    /// Represents the control that displays the summary of the current validation errors.
    /// </summary>
    public class DataFormValidationSummary : Control
    {
        /// <summary>
        /// Identifies the <see cref="DataFormValidationSummary.HasErrors"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasErrorsProperty =
            DependencyProperty.Register("HasErrors", typeof(bool), typeof(DataFormValidationSummary), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="DataFormValidationSummary.Errors"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorsProperty =
            DependencyProperty.Register("Errors", typeof(ObservableCollection<ErrorInfo>), typeof(DataFormValidationSummary), new PropertyMetadata());

        /// <summary>
        /// Gets or sets a value indicating whether there are validation errors.
        /// </summary>
        /// <value>
        /// True - if there are errors; otherwise - False.
        /// </value>
        public bool HasErrors
        {
            // Defaults to false. This control never sets it itself; whoever fills Errors must set
            // it.
            get { return (bool)this.GetValue(DataFormValidationSummary.HasErrorsProperty); }
            set { this.SetValue(DataFormValidationSummary.HasErrorsProperty, value); }
        }

        /// <summary>
        /// Contains the currently displayed errors.
        /// </summary>
        public ObservableCollection<ErrorInfo> Errors
        {
            // The metadata has no default, so Errors is null until a collection is assigned.
            get { return (ObservableCollection<ErrorInfo>)this.GetValue(DataFormValidationSummary.ErrorsProperty); }
            set { this.SetValue(DataFormValidationSummary.ErrorsProperty, value); }
        }

        /// <summary>
        /// Resets the theme.
        /// </summary>
        public void ResetTheme()
        {
            // Applies the default style key again so the current theme is picked up once more, the
            // same as in OnInitialized.
            StyleManager.SetDefaultStyleKey(this, typeof(DataFormValidationSummary));
        }

        static DataFormValidationSummary()
        {
            // Sets the framework default style key. StyleManager then sets the theme-aware key
            // again during initialization.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataFormValidationSummary), new FrameworkPropertyMetadata(typeof(DataFormValidationSummary)));
        }

        /// <summary>
        /// Called when the <see cref="DataFormValidationSummary"/> is initialized.
        /// </summary>
        /// <param name="e">The event data for the event.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The theme key is set only after base initialization has finished.
            StyleManager.SetDefaultStyleKey(this, typeof(DataFormValidationSummary));
        }
    }
}
