/*
 * Plays back a sequence of values on a graphic indicator from a worker thread. RunPlayback walks
 * DataCollection, sets each value on the indicator's dispatcher, and waits for that entry's
 * Duration. It then advances Frame and announces the change. StopPlayback sets a flag that ends
 * the loop at its next check. Indicator and DataCollection must be set before RunPlayback runs.
 * PropertyChanged subscriptions are updated with a lock-free compare-and-swap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Gauge
{
    internal class PlaybackWorker : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true and is only ever set to false. After StopPlayback, a later RunPlayback on
        /// the same worker ends before playing its first entry.
        /// </summary>
        private bool continuePlayback = true;

        public PlaybackWorker()
        {
        }

        public Collection<PlaybackData> DataCollection { get; set; }

        public int Frame { get; set; }

        public GraphicIndicator Indicator { get; set; }

        public Thread Thread { get; set; }

        public void RunPlayback()
        {
            var dispatcher = this.Indicator.Dispatcher;
            var property = GraphicIndicator.InternalValueProperty;
            // The value is set through a delegate run on the indicator's dispatcher, because
            // dependency properties must be set on the thread that owns the object.
            var method = new Action<DependencyProperty, object>(this.Indicator.SetValue);

            this.Frame = 0;

            foreach (var playback in this.DataCollection)
            {
                if (!this.continuePlayback)
                {
                    break;
                }

                // Invoke waits until the dispatcher has applied the value, so the Sleep that
                // follows measures how long that value stays shown.
                dispatcher.Invoke(method, DispatcherPriority.Input, property, playback.Value);

                Thread.Sleep(playback.Duration);

                // Checked again after the sleep, so a stop requested during the wait ends playback
                // without counting that frame.
                if (!this.continuePlayback)
                {
                    break;
                }

                // Frame counts completed entries. After three entries have played, it is 3.
                this.Frame += 1;
                // PropertyChanged is raised on the playback thread, not on the dispatcher thread.
                this.NotifyPropertyChanged("Frame");
            }
        }

        public void StopPlayback()
        {
            this.continuePlayback = false;
        }

        /// <summary>
        /// The PropertyChanged event handler.
        /// </summary>
        /// <param name="propertyName">The changed property.</param>
        [System.ComponentModel.Description("The PropertyChanged event handler.")]
        protected void NotifyPropertyChanged(string propertyName) 
        {
            // Raise the PropertyChanged event, passing the name of the property whose value has changed.
            PropertyChangedEventHandler handler = this.propertyChanged;
            if (handler != null) 
            {             
                handler(this, new PropertyChangedEventArgs(propertyName)); 
            } 
        }

        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [System.ComponentModel.Description("Occurs when a property value changes.")]
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Combines the handler and swaps it in with CompareExchange. If another thread changed
            // the delegate between the read and the swap, it retries, so concurrent subscriptions
            // are not lost.
            add
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = this.propertyChanged;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
            // Uses the same retry loop as add, but with Delegate.Remove.
            remove
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = this.propertyChanged;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
        }
    }
}
