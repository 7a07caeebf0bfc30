using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls.Primitives;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Records click events for <see cref="ButtonBase"/> objects. Attaches to the 
    /// <see cref="ButtonBase.Click"/> event.
    /// </summary>
    public class FeatureUsageTrackingBehavior : ComposableBehavior<ButtonBase>
    {
        /// <summary>
        /// Category and FeatureName are read when the click happens, so values bound or changed
        /// after attaching are still reported.
        /// </summary>
        public static readonly DependencyProperty CategoryProperty = 
            DependencyProperty.Register(nameof(Category), typeof(string), typeof(FeatureUsageTrackingBehavior));

        public string Category
        {
            get => (string)GetValue(CategoryProperty);
            set => SetValue(CategoryProperty, value);
        }

        public static readonly DependencyProperty FeatureNameProperty = 
            DependencyProperty.Register(nameof(FeatureName), typeof(string), typeof(FeatureUsageTrackingBehavior));

        public string FeatureName
        {
            get => (string)GetValue(FeatureNameProperty);
            set => SetValue(FeatureNameProperty, value);
        }

        /// <summary>
        /// Filled in by MEF composition. OnClick uses it without a null check, so the behavior must
        /// be composed before its button is clicked.
        /// </summary>
        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        /// <summary>Called after the behavior is attached to an AssociatedObject.</summary>
        /// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Click += OnClick;
        }

        /// <summary>Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.</summary>
        /// <remarks>Override this to unhook functionality from the AssociatedObject.</remarks>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Click -= OnClick;
        }

        /// <summary>
        /// Every click is reported, including repeated clicks. The result of the tracking call is
        /// not observed here.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            AnalyticsService.TrackFeatureUsageAsync(Category, FeatureName);
        }
    }
}
