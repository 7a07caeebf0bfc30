/*
 * Base for tool windows that host a DevToolsView. It offers show, focus and close operations on
 * the shell frame and raises Closed when the shell closes the window. ViewModel reads and writes
 * the DataContext of the hosted view.
 */
using System;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Client.UI.DevTools;

namespace Telerik.BlackDragon.Client.DevTools
{
    public abstract class DevToolsWindowBase : ToolWindowBase<DevToolsView>, IDevToolsView
    {
        private const uint CloseFrameOptions = 0x10100;

        public event EventHandler Closed;

        public object ViewModel
        {
            get { return this.DebugOnDeviceView.DataContext; }
            set { this.DebugOnDeviceView.DataContext = value; }
        }

        private DevToolsView DebugOnDeviceView
        {
            // Casts Content, so it throws if the content is not a DevToolsView.
            get { return (DevToolsView)this.Content; }
        }

        private IVsWindowFrame WindowFrame
        {
            get { return (IVsWindowFrame)this.Frame; }
        }

        public DevToolsWindowBase(string caption)
        {
            this.Caption = caption;
        }

        public void Show()
        {
            // The frame is set to MDI child mode before it is shown. A failing HRESULT from Show
            // becomes an exception, while Focus below reports failure as false.
            this.WindowFrame.SetMdiChildFrameMode();
            ErrorHandler.ThrowOnFailure(WindowFrame.Show());
        }

        public bool Focus()
        {
            return ErrorHandler.Succeeded(WindowFrame.ShowNoActivate());
        }

        public void Close()
        {
            ErrorHandler.ThrowOnFailure(WindowFrame.CloseFrame(CloseFrameOptions));
        }

        protected override void OnClose()
        {
            // Closed handlers run before the base close handling.
            this.RaiseClosed();
            base.OnClose();
        }

        private void RaiseClosed()
        {
            var handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
