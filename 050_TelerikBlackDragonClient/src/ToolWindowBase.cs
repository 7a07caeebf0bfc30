/*
 * A base for shell tool windows whose content is a new TWindowContent built in the constructor.
 * IsOnScreen, Show and Hide work through the pane's frame as IVsWindowFrame. Each turns a failing
 * HRESULT into an exception through ErrorHandler.ThrowOnFailure. After the shell creates the
 * window, the owning package, cast to IToolWindowContainer, is asked to initialize it. Disposing
 * clears the content.
 */
namespace Telerik.BlackDragon.Client
{
    using System;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    using Telerik.BlackDragon.Client.Services;

    public class ToolWindowBase<TWindowContent> : ToolWindowPane where TWindowContent : new()
    {
        protected ToolWindowBase()
        {
            this.Content = new TWindowContent();
        }

        public bool IsOnScreen
        {
            get
            {
                int isOnScreen;
                ErrorHandler.ThrowOnFailure(this.WindowFrame.IsOnScreen(out isOnScreen));
                // The frame reports an int, and Convert.ToBoolean maps any nonzero value to true.
                return Convert.ToBoolean(isOnScreen);
            }
        }

        private IVsWindowFrame WindowFrame
        {
            get
            {
                // Frame is set only after the shell has created the window, so these members need
                // a created window.
                return (IVsWindowFrame)this.Frame;
            }
        }

        public void Show()
        {
            ErrorHandler.ThrowOnFailure(this.WindowFrame.Show());
        }

        public void Hide()
        {
            ErrorHandler.ThrowOnFailure(this.WindowFrame.Hide());
        }

        public override void OnToolWindowCreated()
        {
            base.OnToolWindowCreated();

            // The cast throws InvalidCastException if the package does not implement
            // IToolWindowContainer.
            var container = (IToolWindowContainer)this.Package;
            // The closed generic base type is passed as the type argument, not the concrete
            // subclass.
            container.InitToolWindow<ToolWindowBase<TWindowContent>>(this);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Content is cleared only on a Dispose call, not on a finalizer pass.
            if (disposing)
            {
                this.Content = null;
            }
        }
    }
}
