using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides access to the Visual Studio status bar.
    /// </summary>
    [Export]
    [Export(typeof(IStatusBarService))]
    internal class StatusBarService : IStatusBarService
    {
        /// <summary>
        /// The shared reference to the VS status bar service
        /// </summary>
        private readonly IVsStatusbar statusService;

        /// <summary>
        /// The shared progress bar "progress context key" / request identifier
        /// </summary>
        private UInt32 progressCookie;

        [Import]
        public ILogger Logger { get; set; }

        public StatusBarService()
        {
            // The shell status bar is fetched once at construction and shared by every call.
            statusService = (IVsStatusbar)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsStatusbar));
        }

        private Boolean IsStatusAvailable()
        {
            int statusFrozen = 0;
            // IsFrozen() tells whether or not VS is currently updating its status bar.
            this.ExecuteInterop(() => this.statusService.IsFrozen(out statusFrozen));

            return !Convert.ToBoolean(statusFrozen);
        }

        /// <summary>
        /// Sets the status bar text.
        /// </summary>
        /// <param name="statusText">The text.</param>
        public void SetText(string statusText)
        {
            if (this.IsStatusAvailable())
            {
                SetTextCore(statusText);
            }
        }

        private void SetTextCore(string statusText)
        {
            this.ExecuteInterop(() => this.statusService.SetText(statusText));
        }

        /// <summary>
        /// Clear the status bar text.
        /// </summary>
        public void Clear()
        {
            this.ClearText();
        }

        /// <summary>
        /// Clears the text.
        /// </summary>
        public void ClearText()
        {
            if (this.IsStatusAvailable())
            {
                // A null text clears the status bar text.
                this.SetTextCore(null);
            }
        }

        /// <summary>
        /// Starts the animation.
        /// </summary>
        public void StartAnimation()
        {
            if (this.IsStatusAvailable())
            {
                this.SetAnimationCore(true);
            }
        }

        private void SetAnimationCore(Boolean enableAnimation)
        {
            int animationFlag = Convert.ToInt32(enableAnimation);

            // Zero selects the shell's default animation icon; the shell expects a 16-bit integer
            // boxed in a variant.
            object animationIcon = (Int16)0;

            this.ExecuteInterop(() => this.statusService.Animation(animationFlag, ref animationIcon));
        }

        /// <summary>
        /// Stops the animation.
        /// </summary>
        public void StopAnimation()
        {
            if (this.IsStatusAvailable())
            {
                this.SetAnimationCore(false);
            }
        }

        /// <summary>
        /// Sets the progress.
        /// </summary>
        /// <param name="progressText">The progress text.</param>
        /// <param name="progressValue">The progress value.</param>
        /// <param name="progressRange">The progress range.</param>
        public void SetProgress(string progressText, uint progressValue, uint progressRange)
        {
            if (this.IsStatusAvailable())
            {
                this.SetProgressCore(true, progressText, progressValue, progressRange);
            }
        }

        private void SetProgressCore(Boolean enableProgress, string progressText, uint progressValue, uint progressRange)
        {
            var progressFlag = Convert.ToInt32(enableProgress);

            // The cookie is passed by reference: zero asks the shell for a new progress context,
            // and the returned nonzero value keeps later calls on the same bar.
            this.ExecuteInterop(() => this.statusService.Progress(ref this.progressCookie, progressFlag, progressText, progressValue, progressRange));
        }

        /// <summary>
        /// Clears the progress.
        /// </summary>
        public void ClearProgress()
        {
            // Clearing is skipped while no progress was ever started, since the cookie is still
            // zero.
            if (this.IsStatusAvailable() && this.IsProgressPending())
            {
                this.SetProgressCore(false, null, 0, 0);
                // Text left by the progress call is cleared together with the bar.
                this.ClearText();
            }
        }

        private Boolean IsProgressPending()
        {
            return this.progressCookie != 0;
        }

        /// <summary>
        /// Executes the interop during which some exception handlers are in place.
        /// </summary>
        /// <param name="interopFunc">The interop function.</param>
        private void ExecuteInterop(Func<int> interopFunc)
        {
            try
            {
                // Failures are logged and never rethrown, so a status bar error cannot break the
                // calling operation.
                ErrorHandler.ThrowOnFailure(interopFunc());
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }
        }
    }
}
