using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    /// <summary>
    /// Service which will hide the simulator's splash screen after the application is loaded.
    /// </summary>
    [Export(typeof(ISplashScreenService))]
    internal class SplashScreenService : ISplashScreenService
    {
        /// <summary>
        /// Event that will be raised when the splash screen should appear.
        /// </summary>
        public event EventHandler SplashScreenShowing;

        /// <summary>
        /// Event that will be raised when the splash screen should disappear.
        /// </summary>
        public event EventHandler SplashScreenHiding;

        /// <summary>
        /// Shows the splash screen.
        /// </summary>
        public void ShowSplashScreen()
        {
            // The local copy guards against a handler being removed between the check and the
            // call. With no subscriber, nothing happens.
            var splashScreen = this.SplashScreenShowing;
            if (splashScreen != null)
            {
                splashScreen(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hides the splash screen.
        /// </summary>
        public void HideSplashScreen()
        {
            // Same snapshot pattern as ShowSplashScreen. It does nothing when no one listens.
            var splashScreen = this.SplashScreenHiding;
            if (splashScreen != null)
            {
                splashScreen(this, EventArgs.Empty);
            }
        }
    }
}
