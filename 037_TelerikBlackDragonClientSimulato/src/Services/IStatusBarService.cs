/*
 * Contract for a simulated status bar, where each change method has a matching event that carries
 * the new value in its EventArgs.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface IStatusBarService
    {
        event EventHandler<EventArgs<bool>> OverlaysWebViewChanged;
        event EventHandler<EventArgs<bool>> VisibilityChanged;
        event EventHandler<EventArgs<string>> BackgroundColorChanged;
        event EventHandler<EventArgs<bool>> ContentStyleChanged;

        void ChangeOverlay(bool doOverlay);

        void ChangeVisibility(bool isVisible);

        /// <summary>
        /// The colour is passed through as a string, not as a parsed colour value.
        /// </summary>
        void ChangeBackgroundColor(string colorValue);

        void SetContentStyle(bool isLightContent);
    }
}
