using System;
using System.Windows;
namespace Telerik.Windows.Controls.Gauge {
    /// <summary>
    /// Simple class that provides <see cref="RangeEventArgs"/>.
    /// </summary>
    public class RangeEventSource : Freezable {
        /// <summary>
        /// This is the actual event to be exposed to the <see cref="GaugeRange"/> object.
        /// </summary>
        private EventHandler<RangeEventArgs> enterRange;
        /// <summary>
        /// Relayed by Range_LeaveRange with the original sender, so a group forwards the child
        /// range as sender rather than itself.
        /// </summary>
        private EventHandler<RangeEventArgs> leaveRange;
        private EventHandler sizeChanged;
        private EventHandler<RangeEventArgs> rangeTimeout;
        private EventHandler locationChanged;
        /// <summary>
        /// A freezable so ranges and groups can live in a FreezableCollection and take part in its
        /// change notifications and inheritance context.
        /// </summary>
        public RangeEventSource() {
        }
        /// <summary>
        /// Is raised when any object enter in the range's Min and Max bounds
        /// </summary>
        public event EventHandler<RangeEventArgs> EnterRange {
            add {
                this.enterRange += value;
            }
            remove {
                this.enterRange -= value;
            }
        }
        /// <summary>
        /// Is raised when any object leave the range's Min and Max bounds
        /// </summary>
        public event EventHandler<RangeEventArgs> LeaveRange {
            add {
                this.leaveRange += value;
            }
            remove {
                this.leaveRange -= value;
            }
        }
        /// <summary>
        /// Is raised when the <see cref="GaugeRange.Min"/> or <see cref="GaugeRange.Max"/> property is changed
        /// </summary>
        public event EventHandler SizeChanged {
            add {
                this.sizeChanged += value;
            }
            remove {
                this.sizeChanged -= value;
            }
        }
        /// <summary>
        /// Is raised when an object has been for a longer time within the range than the specified <see cref="GaugeRange.Timeout"/>
        /// </summary>
        public event EventHandler<RangeEventArgs> RangeTimeout {
            add {
                this.rangeTimeout += value;
            }
            remove {
                this.rangeTimeout -= value;
            }
        }
        internal event EventHandler LocationChanged {
            add {
                this.locationChanged += value;
            }
            remove {
                this.locationChanged -= value;
            }
        }
        /// <summary>
        /// Creates a new instance of the <see cref="RangeEventSource"/> class.
        /// </summary>
        protected override Freezable CreateInstanceCore() {
            return new RangeEventSource();
        }
        protected void Range_EnterRange(object sender, RangeEventArgs e) {
            if (this.enterRange != null) {
                this.enterRange(sender, e);
            }
        }
        /// <summary>
        /// Unlike the other relays, this passes itself as sender, so each group in a nesting chain
        /// reports itself rather than the innermost group.
        /// </summary>
        protected void Range_LocationChanged(object sender, EventArgs e) {
            if (this.locationChanged != null) {
                this.locationChanged(this, e);
            }
        }
        protected void Range_LeaveRange(object sender, RangeEventArgs e) {
            if (this.leaveRange != null) {
                this.leaveRange(sender, e);
            }
        }
        /// <summary>
        /// Besides relaying, tells a tooltip-capable sender that its Data changed, so bound
        /// tooltips refresh after Min or Max changes.
        /// </summary>
        protected void Range_SizeChanged(object sender, EventArgs e) {
            if (this.sizeChanged != null) {
                this.sizeChanged(sender, EventArgs.Empty);
            }
            IScaleObjectWithTooltip scaleObject = sender as IScaleObjectWithTooltip;
            if (scaleObject != null) {
                scaleObject.RaiseDataPropertyChanged();
            }
        }
        protected void Range_RangeTimeout(object sender, RangeEventArgs e) {
            if (this.rangeTimeout != null) {
                this.rangeTimeout(sender, e);
            }
        }
    }
}
