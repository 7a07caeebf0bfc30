/*
 * Carries the FrameworkElement brought into view as event data, set once through the constructor.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.GridView {
    internal class BroughtIntoViewEventArgs : EventArgs {
        public FrameworkElement Element {
            get;
            private set;
        }

        public BroughtIntoViewEventArgs(FrameworkElement element) {
            this.Element = element;
        }
    }
}
