using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    /// <summary>
    /// Service implementation which makes it possible to change the style of the status bar in the simulator.
    /// </summary>
    [Export(typeof(IStatusBarService))]
    public class StatusBarService : IStatusBarService, IPartImportsSatisfiedNotification
    {
        // Black color in the hex format.
        private const string BlackColor = "#000000";

        /// <summary>
        /// Event that will be raised when the style is changed.
        /// Could indicate that the WebView should overlay the status bar.
        /// </summary>
        public event EventHandler<EventArgs<bool>> OverlaysWebViewChanged;

        /// <summary>
        /// Event that will be raised when the style is changed.
        /// Could indicate that the status bar should be visible/hidden.
        /// </summary>
        public event EventHandler<EventArgs<bool>> VisibilityChanged;

        /// <summary>
        /// Event that will be raised when the style is changed.
        /// Could indicate that the background color of the status bar should change.
        /// </summary>
        public event EventHandler<EventArgs<string>> BackgroundColorChanged;

        /// <summary>
        /// Event that will be raised when the style is changed.
        /// Could indicate that the status bar text should be light/dark.
        /// </summary>
        public event EventHandler<EventArgs<bool>> ContentStyleChanged;

        /// <summary>
        /// Every Change method reads DeviceDefinition from this service, so it must be imported and
        /// have a device before any of them is called.
        /// </summary>
        [Import]
        public ISimulatorLoadService SimulatorLoadService { get; set; }

        /// <summary>
        /// This method is called after the dependency injection is closed.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Subscribing to this event is necessary, because the event could be raised before the client template has subscribed for the events of the service (before creating the WebView for example).
            this.SimulatorLoadService.SimulatorLoaded += OnSimulatorLoaded;
        }

        /// <summary>
        /// Change the style of the status bar to transparent.
        /// </summary>
        /// <param name="doOverlay">If true - the webview will overlay the status bar, else the webview will not overlay the status bar.</param>
        public void ChangeOverlay(bool doOverlay)
        {
            // On non-iOS devices or iOS versions below iOS70, the call does nothing and no event
            // is raised.
            if (this.IsiOS7())
            {
                // Only in iOS 7.0 and above the status bar is overlapping the application's viewport.
                this.RaiseEvent(this.OverlaysWebViewChanged, doOverlay);
            }
        }

        /// <summary>
        /// Change the status bar visibility.
        /// </summary>
        /// <param name="isVisible">If true - the status bar will be visible, else it will be invisible.</param>
        public void ChangeVisibility(bool isVisible)
        {
            // Visibility only checks the platform, so it applies on every iOS version, unlike the
            // overlay, color and content style.
            if (this.IsiOS())
            {
                this.RaiseEvent(this.VisibilityChanged, isVisible);
            }
        }

        /// <summary>
        /// Change the background color of the status bar.
        /// </summary>
        /// <param name="colorValue">The new color value should be passed as a hex color value.</param>
        public void ChangeBackgroundColor(string colorValue)
        {
            if (this.IsiOS7())
            {
                // Only in iOS 7.0 and above the status bar is overlapping the application's viewport.
                this.RaiseEvent(this.BackgroundColorChanged, colorValue);
            }
        }

        /// <summary>
        /// Change the text color of the status bar's content.
        /// </summary>
        /// <param name="isLightContent">True, if the content should have light text, falsy otherwise.</param>
        public void SetContentStyle(bool isLightContent)
        {
            if (this.IsiOS7())
            {
                // Only in iOS 7.0 and above the status bar is overlapping the application's viewport.
                this.RaiseEvent(this.ContentStyleChanged, isLightContent);
            }
        }

        private void OnSimulatorLoaded(Object sender, EventArgs e)
        {
            // Overlay is true only from TransparentStatusBarVersion onward. It is still raised
            // only at iOS70 or above, so a device between the two thresholds gets false. Defaults
            // are then black background and light content.
            this.ChangeOverlay(this.IsTransparent());
            this.ChangeBackgroundColor(BlackColor);

            // By default the status bar should display light content.
            this.SetContentStyle(true);
        }

        /// <summary>
        /// The handler is the snapshot read at the call site, so a subscriber removed during the
        /// call does not cause a null dereference.
        /// </summary>
        private void RaiseEvent<T>(EventHandler<EventArgs<T>> handler, T argument)
        {
            if (handler != null)
            {
                handler.Invoke(this, new EventArgs<T>(argument));
            }
        }

        private bool IsiOS()
        {
            DevicePlatform platform = SimulatorLoadService.DeviceDefinition.DevicePlatform;
            return platform == DevicePlatform.iOS;
        }

        private bool IsiOS7()
        {
            Version iOSVersion = SimulatorLoadService.DeviceDefinition.OsInfo.Version;
            // Version compares component by component, so 10.0 counts as newer than 9.3, unlike a
            // string comparison.
            return this.IsiOS() && iOSVersion >= VersionConstants.iOS70;
        }

        private bool IsTransparent()
        {
            Version iOSVersion = SimulatorLoadService.DeviceDefinition.OsInfo.Version;
            // Uses a different threshold from IsiOS7, so transparency and overlay support are
            // decided separately.
            return this.IsiOS() && iOSVersion >= VersionConstants.TransparentStatusBarVersion;
        }
    }
}
