/*
 * Shows or hides a simulated splash screen, with events for showing and hiding.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface ISplashScreenService
    {
        event EventHandler SplashScreenShowing;
        event EventHandler SplashScreenHiding;

        void ShowSplashScreen();
        void HideSplashScreen();
    }
}
