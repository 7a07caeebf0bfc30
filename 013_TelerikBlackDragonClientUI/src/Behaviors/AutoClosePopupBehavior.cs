/*
 * Closes a popup automatically a set time after it opens. Each behavior owns a DispatcherTimer
 * that starts when the popup raises Opened and stops on Closed. The tick sets IsOpen to false,
 * which raises Closed and so stops the timer, giving one close per opening. The Interval
 * dependency property reaches the timer through its change callback.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// Defines a behavior for automatically closing a popup control after a certain duration.
    /// </summary>
    public class AutoClosePopupBehavior : Behavior<Popup>
    {
        #region Private fields

        /// <summary>
        /// Five seconds, used both as the property default and as the timer's starting interval, so
        /// the two agree before Interval is ever set.
        /// </summary>
        private static readonly TimeSpan defaultInterval = TimeSpan.FromSeconds(5);

        private readonly DispatcherTimer popupTimer;

        #endregion Private fields

        #region Dependency properties

        /// <summary>
        /// Gets or sets the duration after which the popup gets closed.
        /// </summary>
        public TimeSpan Interval
        {
            get
            {
                return (TimeSpan)this.GetValue(IntervalProperty);
            }
            set
            {
                this.SetValue(IntervalProperty, value);
            }
        }

        /// <summary>
        /// Defines the <see cref="Interval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(TimeSpan), typeof(AutoClosePopupBehavior),
               new PropertyMetadata(defaultInterval, OnIntervalChanged));

        /// <summary>
        /// Runs on each Interval change and copies the value to the timer; this callback is the
        /// only link between the property and the timer.
        /// </summary>
        private static void OnIntervalChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var behavior = (AutoClosePopupBehavior)sender;
            behavior.popupTimer.Interval = behavior.Interval;
        }

        #endregion Dependency properties

        public AutoClosePopupBehavior()
        {
            this.popupTimer = new DispatcherTimer();
            this.popupTimer.Interval = defaultInterval;
            this.popupTimer.Tick += OnTimerTick;
        }

        protected override void OnAttached()
        {
            this.AssociatedObject.Opened += OnPopupOpened;
            this.AssociatedObject.Closed += OnPopupClosed;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Opened -= OnPopupOpened;
            this.AssociatedObject.Closed -= OnPopupClosed;
        }

        private void OnPopupOpened(object sender, EventArgs eventArgs)
        {
            this.popupTimer.Start();
        }

        private void OnPopupClosed(object sender, EventArgs eventArgs)
        {
            this.popupTimer.Stop();
        }

        private void OnTimerTick(object sender, EventArgs eventArgs)
        {
            // After detaching, AssociatedObject is null, so a tick that still arrives does
            // nothing.
            if (this.AssociatedObject != null)
            {
                this.AssociatedObject.IsOpen = false;
            }
        }
    }
}
