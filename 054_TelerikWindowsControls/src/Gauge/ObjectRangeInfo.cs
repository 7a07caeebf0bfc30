/*
 * Pairs a value object with the moment it was recorded inside a range. The time is fixed at
 * construction and is what the range timeout check measures from.
 */
using System;
using System.Windows;
namespace Telerik.Windows.Controls.Gauge {
    internal class ObjectRangeInfo {
        DependencyObject valueObject;
        DateTime time;
        public ObjectRangeInfo(DependencyObject valueObject) {
            this.valueObject = valueObject;
            this.time = DateTime.Now;
        }
        public DependencyObject ValueObject {
            get {
                return this.valueObject;
            }
        }
        public DateTime Time {
            get {
                return this.time;
            }
        }
    }
}
