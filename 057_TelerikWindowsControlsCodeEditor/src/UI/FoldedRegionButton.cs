/*
 * Shows a folded region placeholder with Text and turns two left clicks within 200 ms into a
 * DoubleClick event. The timer started by the first click is the only state: a second click while
 * it runs stops it and raises the event, and its tick stops it so the next click begins a new
 * pair.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public class FoldedRegionButton : ControlBase
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(FoldedRegionButton), null);

        private readonly DispatcherTimer timer;

        /// <summary>
        /// Points the default style key at this type so the theme style defined for it is applied.
        /// </summary>
        static FoldedRegionButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FoldedRegionButton), new FrameworkPropertyMetadata(typeof(FoldedRegionButton)));
        }

        public FoldedRegionButton()
        {
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromMilliseconds(200);
            this.timer.Tick += this.OnTimerTick;

            this.UseLayoutRounding = true;
            this.SnapsToDevicePixels = true;
        }

        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }
            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        #region Events
        public event EventHandler DoubleClick;
        #endregion

        #region Virtual Methods
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // With three quick clicks, the first two raise DoubleClick and the third starts a new
            // wait, so no second event follows.
            if (!this.timer.IsEnabled)
            {
                this.timer.Start();
            }
            else
            {
                this.timer.Stop();
                this.OnDoubleClick();
            }
        }

        protected virtual void OnDoubleClick()
        {
            if (this.DoubleClick!=null)
            {
                this.DoubleClick(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Implementation
        private void OnTimerTick(object sender, EventArgs e)
        {
            this.timer.Stop();
        }
        #endregion
    }
}
