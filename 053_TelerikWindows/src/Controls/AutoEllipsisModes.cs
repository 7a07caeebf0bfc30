/*
 * Combinable ellipsis flags; Both is Before and After together, value 3.
 */
namespace Telerik.Windows.Controls {
    using System;

    [Flags]
    public enum AutoEllipsisModes {
        None = 0x0,
        Before = 0x1,
        After = 0x2,
        Both = Before | After,
    }
}
