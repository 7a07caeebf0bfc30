using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents a scale in horizontal orientation.
    /// </summary>
    public class HorizontalLinearScale : LinearScale
    {
        /// <summary>
        /// Default style key for this subclass, so it picks up its own theme style.
        /// </summary>
        static HorizontalLinearScale()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalLinearScale), new FrameworkPropertyMetadata(typeof(HorizontalLinearScale)));
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalLinearScale"/> class.
        /// </summary>
        public HorizontalLinearScale()
        {
        }

        /// <summary>
        /// Called after the <see cref="M:System.Windows.FrameworkElement.Initialize"/> method has been called.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Overrides the LinearScale key set by the base call, so this type's style applies.
            StyleManager.SetDefaultStyleKey(this, typeof(HorizontalLinearScale));
        }
    }
}
