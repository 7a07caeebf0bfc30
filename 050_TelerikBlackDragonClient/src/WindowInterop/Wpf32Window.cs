namespace Telerik.BlackDragon.Client.WindowInterop
{
    using System;
    using System.Windows.Interop;

    /// <summary>
    /// Lets a WPF window own Windows Forms dialogs, such as a message box.
    /// </summary>
    internal sealed class Wpf32Window : System.Windows.Forms.IWin32Window
    {
        public Wpf32Window(System.Windows.Window window)
        {
            this.Handle = window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
