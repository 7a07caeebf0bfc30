/*
 * Carries the outcome of a shape-data read, namely a cancel flag, an error and the caller's state
 * object, all settable only within the assembly.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;

    public class ReadShapeDataCompletedEventArgs : EventArgs
    {
        public bool Canceled
        {
            get;
            internal set;
        }

        public Exception Error
        {
            get;
            internal set;
        }

        public object UserState
        {
            get;
            internal set;
        }
    }
}
