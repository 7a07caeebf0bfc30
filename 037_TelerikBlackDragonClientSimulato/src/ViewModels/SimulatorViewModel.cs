using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator.Screenshot;
using Telerik.BlackDragon.Client.Simulator.Services;
using Telerik.BlackDragon.Client.Simulator.SplashScreen;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class SimulatorViewModel : BusyViewModel, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The Android splash screen hides itself after this delay, 10 seconds, unless something
        /// hides it first.
        /// </summary>
        public const double SplashScreenAndroidDelayMilliseconds = 10000.0;

        private const double ScaleFactorMinimum = 0.25;

        private const double ScaleFactorMaximum = 2.0;

        /// <summary>
        /// Zoom 0.5 is the default and the point where the two branches of the scale formula meet,
        /// giving a factor of 1.0.
        /// </summary>
        private const double DefaultZoom = 0.5;

        private const string DefaultCustomDeviceIdentifier = "CustomDeviceSimulator";

        private const string SetTouchOriginCommand = "ICE_SimulatorBridge.setTouchOrigin({0}, {1}, {2}, {3}, {4}, {5});";

        private readonly DelegateCommand inspectElementCommand;

        private ISimulatorDeviceDefinition currentDeviceInfo;

        private string frameImage;

        private string statusBarImage;

        private int screenWidth;

        private int screenHeight;

        private int statusBarHeight;

        private int orientationAngle;

        private int frameHeight;

        private int frameWidth;

        private bool isStatusBarVisible;

        private bool shouldReload;

        private bool isStatusBarTransparent;

        private string statusBarBackgroundColor;

        private int screenRotationAngle;

        private object simulatorContent;

        private bool? isStatusBarLightContent;

        private bool isSplashScreenVisible;

        private bool statusBarTransparencyOriginalValue;

        private readonly Lazy<System.Timers.Timer> splashScreenTimer;

        private SplashScreenProperties currentSplashScreenProperties;

        /// <summary>
        /// An origin of (-1, -1) means none is set, and the touch cursor is hidden while it holds.
        /// </summary>
        private Point touchOriginClientPosition = new Point(-1, -1);

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatorViewModel"/> class.
        /// </summary>
        public SimulatorViewModel()
        {
            this.inspectElementCommand = new DelegateCommand(OnInspectElement, CanInspectElement);
            // The timer is created lazily, so it is built only when an Android splash screen first
            // starts it.
            this.splashScreenTimer = new Lazy<System.Timers.Timer>(InitSplashScreenTimer);
            this.currentSplashScreenProperties = new SplashScreenProperties();
        }

        /// <summary>
        /// Occurs when the simulated device vibrates.
        /// </summary>
        public event EventHandler Vibrating;

        /// <summary>
        /// Gets or sets the simulator load service.
        /// </summary>
        /// <value>The simulator load service.</value>
        [Import]
        public ISimulatorLoadService SimulatorLoadService { get; set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        [Import]
        public SimulatorConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets or sets the notification service.
        /// </summary>
        /// <value>The notification service.</value>
        [Import]
        public Services.INotificationService NotificationService { get; set; }

        /// <summary>
        /// Gets or sets the synchronization context.
        /// </summary>
        /// <value>The synchronization context.</value>
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Gets or sets the settings service.
        /// </summary>
        /// <value>The settings service.</value>
        [Import]
        public ISimulatorSettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the splash screen service.
        /// </summary>
        /// <value>The splash screen service.</value>
        [Import]
        public ISplashScreenService SplashScreenService { get; set; }

        /// <summary>
        /// Gets or sets the file dialog service.
        /// </summary>
        /// <value>The file dialog service.</value>
        [Import]
        public IFileDialogService FileDialogService { get; set; }

        /// <summary>
        /// Gets or sets the splash screen properties provider.
        /// </summary>
        /// <value>The splash screen properties provider.</value>
        [Import]
        public ISplashScreenPropertiesProvider SplashScreenPropertiesProvider { get; set; }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>The logger.</value>
        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Gets or sets the screenshot provider.
        /// </summary>
        /// <value>The screenshot provider.</value>
        [Import]
        public IScreenshotProvider ScreenshotProvider { get; set; }

        /// <summary>
        /// Gets or sets the position of the "Inspect element" menu item.
        /// </summary>
        /// <value>The inspect element position.</value>
        public Point InspectElementPosition { get; set; }

        /// <summary>
        /// Gets the Inspect element command.
        /// </summary>
        /// <value>The Inspect element command.</value>
        public DelegateCommand InspectElementCommand
        {
            get
            {
                return this.inspectElementCommand;
            }
        }

        /// <summary>
        /// Gets the simulator content.
        /// </summary>
        /// <value>The simulator content.</value>
        public object SimulatorContent
        {
            get
            {
                return this.simulatorContent;
            }

            set
            {
                if (this.simulatorContent != value)
                {
                    this.simulatorContent = value;
                    this.RaisePropertyChanged(() => this.SimulatorContent);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the status bar should be transparent.
        /// This is only applicable in iOS 7.
        /// </summary>
        /// <value><c>true</c> if the status bar is transparent; otherwise, <c>false</c>.</value>
        public bool IsStatusBarTransparent
        {
            get
            {
                return this.isStatusBarTransparent;
            }

            set
            {
                if (this.isStatusBarTransparent != value)
                {
                    this.isStatusBarTransparent = value;
                    this.RaisePropertyChanged(() => this.IsStatusBarTransparent);
                }
            }
        }

        /// <summary>
        /// Gets the status bar background color.
        /// This is only applicable in iOS 7.
        /// </summary>
        /// <value>The status bar background color.</value>
        public string StatusBarBackgroundColor
        {
            get
            {
                return this.statusBarBackgroundColor;
            }

            set
            {
                if (this.statusBarBackgroundColor != value)
                {
                    this.statusBarBackgroundColor = value;
                    this.RaisePropertyChanged(() => this.StatusBarBackgroundColor);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the status bar text should be white (light), otherwise black (dark).
        /// If <c>null</c>, then the status bar text color will be determined by the other settings.
        /// This is only applicable in iOS 7.
        /// </summary>
        /// <value><c>true</c> if the status bar text should be white (light), otherwise black (dark); otherwise, <c>null</c>.</value>
        public bool? IsStatusBarLightContent
        {
            get
            {
                return this.isStatusBarLightContent;
            }

            set
            {
                if (this.isStatusBarLightContent != value)
                {
                    this.isStatusBarLightContent = value;
                    this.RaisePropertyChanged(() => this.IsStatusBarLightContent);
                }
            }
        }

        /// <summary>
        /// Gets the frame image.
        /// </summary>
        /// <value>The frame image.</value>
        public string FrameImage
        {
            get
            {
                return this.frameImage;
            }

            private set
            {
                if (this.frameImage != value)
                {
                    this.frameImage = value;
                    this.RaisePropertyChanged(() => this.FrameImage);
                }
            }
        }

        /// <summary>
        /// Gets the status bar image.
        /// </summary>
        /// <value>The status bar image.</value>
        public string StatusBarImage
        {
            get
            {
                return this.statusBarImage;
            }

            private set
            {
                if (this.statusBarImage != value)
                {
                    this.statusBarImage = value;
                    this.RaisePropertyChanged(() => this.StatusBarImage);
                }
            }
        }

        /// <summary>
        /// Gets or sets the zoom value of the simulator.
        /// </summary>
        /// <value>The zoom value of the simulator.</value>
        public double Zoom
        {
            get
            {
                return this.GetZoomFromSettings();
            }

            set
            {
                // The old zoom is read through the key of the current device, so changing devices
                // changes which stored value this compares and overwrites.
                var oldzoom = this.GetZoomFromSettings();
                if (oldzoom != value)
                {
                    this.Settings.SetValue(this.ZoomSettingName, value);
                    // Zoom is stored in settings rather than in a field, so every dependent scaled
                    // property has to be re-announced here.
                    this.OnZoomChanged();
                }
            }
        }

        /// <summary>
        /// Gets the scale value that should be applied to the simulator content.
        /// </summary>
        /// <value>The scale applied to the simulator content.</value>
        public double ScaleTransformFactor
        {
            get
            {
                if (this.Zoom >= DefaultZoom)
                {
                    // At or above the default zoom the scale is twice the zoom, so the default of
                    // 0.5 maps to 1.0 and a zoom of 1.0 maps to 2.0, the maximum factor.
                    return Zoom * 2;
                }
                else
                {
                    // Below the default zoom the scale rises linearly from 0.25 at zoom 0 to 1.0
                    // at zoom 0.5, where it meets the upper branch. For example, a zoom of 0.25
                    // gives 0.25 + 0.25 * 0.75 / 0.5 = 0.625.
                    return ScaleFactorMinimum + (Zoom * 0.75 / DefaultZoom);
                }
            }
        }

        /// <summary>
        /// Gets the screen width.
        /// </summary>
        /// <value>The screen width.</value>
        public int ScreenWidth
        {
            get
            {
                return this.screenWidth;
            }

            private set
            {
                if (this.screenWidth != value)
                {
                    this.screenWidth = value;
                    this.RaisePropertyChanged(() => this.ScreenWidth);
                    this.RaisePropertyChanged(() => this.ScaledWidth);
                }
            }
        }

        /// <summary>
        /// Gets the screen height.
        /// </summary>
        /// <value>The screen height.</value>
        public int ScreenHeight
        {
            get
            {
                return this.screenHeight;
            }

            private set
            {
                if (this.screenHeight != value)
                {
                    this.screenHeight = value;
                    this.RaisePropertyChanged(() => this.ScreenHeight);
                    this.RaisePropertyChanged(() => this.ScaledHeight);
                }
            }
        }

        /// <summary>
        /// Gets the scaled width.
        /// </summary>
        /// <value>The scaled width.</value>
        public int ScaledWidth
        {
            get
            {
                return (int)(this.screenWidth * this.ScaleTransformFactor);
            }
        }

        /// <summary>
        /// Gets the scaled height.
        /// </summary>
        /// <value>The scaled height.</value>
        public int ScaledHeight
        {
            get
            {
                return (int)(this.screenHeight * this.ScaleTransformFactor);
            }
        }

        /// <summary>
        /// Gets the scaled status bar height.
        /// </summary>
        /// <value>The scaled status bar height.</value>
        public int ScaledStatusBarHeight
        {
            get
            {
                return (int)(this.statusBarHeight * this.ScaleTransformFactor);
            }
        }

        /// <summary>
        /// Gets the screen rotation.
        /// </summary>
        /// <value>The screen rotation.</value>
        public int ScreenRotationAngle
        {
            get
            {
                return this.screenRotationAngle;
            }

            private set
            {
                if (this.screenRotationAngle != value)
                {
                    this.screenRotationAngle = value;
                    this.RaisePropertyChanged(() => this.ScreenRotationAngle);
                }
            }
        }

        /// <summary>
        /// Gets or sets current orientation.
        /// </summary>
        /// <value>Current orientation.</value>
        public Orientation CurrentOrientation
        {
            get
            {
                return this.Settings.CurrentOrientation;
            }

            set
            {
                if (this.Settings.CurrentOrientation != value)
                {
                    this.Settings.CurrentOrientation = value;
                    this.RaisePropertyChanged(() => this.CurrentOrientation);
                    this.OnOrientationChanged();
                }
            }
        }

        /// <summary>
        /// Gets the frame width.
        /// </summary>
        /// <value>The frame width.</value>
        public int FrameWidth
        {
            get
            {
                return this.frameWidth;
            }

            private set
            {
                if (this.frameWidth != value)
                {
                    this.frameWidth = value;
                    this.RaisePropertyChanged(() => this.FrameWidth);
                }
            }
        }

        /// <summary>
        /// Gets the frame height.
        /// </summary>
        /// <value>The frame height.</value>
        public int FrameHeight
        {
            get
            {
                return this.frameHeight;
            }

            private set
            {
                if (this.frameHeight != value)
                {
                    this.frameHeight = value;
                    this.RaisePropertyChanged(() => this.FrameHeight);
                }
            }
        }

        /// <summary>
        /// Gets the status bar Height.
        /// </summary>
        /// <value>The status bar Height.</value>
        public int StatusBarHeight
        {
            get
            {
                return this.statusBarHeight;
            }

            private set
            {
                if (this.statusBarHeight != value)
                {
                    this.statusBarHeight = value;
                    this.RaisePropertyChanged(() => this.StatusBarHeight);
                    this.RaisePropertyChanged(() => this.ScaledStatusBarHeight);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the status bar is visible.
        /// </summary>
        /// <value><c>true</c> if the status bar is visible; otherwise, <c>false</c>.</value>
        public bool IsStatusBarVisible
        {
            get
            {
                return this.isStatusBarVisible;
            }

            set
            {
                if (this.isStatusBarVisible != value)
                {
                    this.isStatusBarVisible = value;
                    this.RaisePropertyChanged(() => this.IsStatusBarVisible);
                }
            }
        }

        /// <summary>
        /// Gets the device orientation angle.
        /// </summary>
        /// <value>The device orientation angle.</value>
        public int OrientationAngle
        {
            get
            {
                return this.orientationAngle;
            }

            private set
            {
                if (this.orientationAngle != value)
                {
                    this.orientationAngle = value;
                    this.RaisePropertyChanged(() => this.OrientationAngle);
                }
            }
        }

        public bool IsSplashScreenVisible
        {
            get
            {
                return isSplashScreenVisible;
            }

            set
            {
                if (this.isSplashScreenVisible != value)
                {
                    this.isSplashScreenVisible = value;
                    this.RaisePropertyChanged(() => this.IsSplashScreenVisible);
                }
            }
        }

        public string SplashScreenImageSource
        {
            get
            {
                return this.currentSplashScreenProperties.SplashScreenImageSource;
            }
        }

        public string SplashScreenBackgroundColor
        {
            get
            {
                return this.currentSplashScreenProperties.BackgroundColor;
            }
        }

        public ImageStretchMode SplashScreenImageStretch
        {
            get
            {
                return this.currentSplashScreenProperties.Stretch;
            }
        }

        /// <summary>
        /// Gets a value indicating whether This instance is zoomed.
        /// </summary>
        /// <value><c>true</c> if this instance is zoomed; otherwise, <c>false</c>.</value>
        public bool IsZoomed
        {
            get
            {
                return this.Zoom != DefaultZoom;
            }
        }

        /// <summary>
        /// Gets the currently used device definition.
        /// </summary>
        /// <value>The currently used device definition.</value>
        public ISimulatorDeviceDefinition CurrentDeviceDefinition
        {
            get
            {
                return this.currentDeviceInfo;
            }

            private set
            {
                if (this.currentDeviceInfo != value)
                {
                    this.currentDeviceInfo = value;
                    this.RaisePropertyChanged(() => this.CurrentDeviceDefinition);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the custom device definition is selected.
        /// </summary>
        /// <value><c>true</c> if the custom device definition is selected; otherwise, <c>false</c>.</value>
        public bool IsCustomDeviceDefinitionSelected
        {
            get
            {
                return this.CurrentDeviceDefinition != null && this.CurrentDeviceDefinition.DeviceType == DeviceType.Custom;
            }
        }

        /// <summary>
        /// Gets the client position of the touch operation origin in the simulator.
        /// </summary>
        /// <value>The touch origin client position.</value>
        public Point OriginTouchCursorPosition
        {
            get
            {
                return this.touchOriginClientPosition;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the origin touch cursor is visible.
        /// </summary>
        /// <value><c>true</c> if the origin touch cursor is visible; otherwise, <c>false</c>.</value>
        public bool IsOriginTouchCursorVisible
        {
            get
            {
                return this.touchOriginClientPosition.X >= 0 && this.touchOriginClientPosition.Y >= 0;
            }
        }

        private string ZoomSettingName
        {
            get
            {
                // Until a device is set, the zoom is read under the iPhone identifier. Every
                // custom device shares one key, so a custom device's zoom is kept across changes
                // to its size.
                string deviceIdentifier = IPhoneSimulatorDeviceDefinition.UniqueIdentifier;

                // We need to provide read-only access prior to the simulator being fully loaded
                if (this.currentDeviceInfo != null)
                {
                    if (this.currentDeviceInfo.DeviceType != DeviceType.Custom)
                    {
                        deviceIdentifier = this.currentDeviceInfo.Identifier;
                    }
                    else
                    {
                        deviceIdentifier = DefaultCustomDeviceIdentifier;
                    }
                }

                // The key is the identifier with "Zoom" appended, for example
                // "CustomDeviceSimulatorZoom". Each non-custom device keeps its own zoom.
                return string.Format("{0}Zoom", deviceIdentifier);
            }
        }

        private DevicePlatform CurrentDevicePlatform
        {
            get
            {
                return this.currentDeviceInfo.DevicePlatform;
            }
        }

        private MobileInterfaceOrientations SupportedOrientations
        {
            get
            {
                // While the splash screen is showing, we support only Portrait orientation on WP8.
                if (IsSplashScreenVisible && IsWP8)
                {
                    return MobileInterfaceOrientations.Portrait;
                }

                return this.Configuration.Orientations;
            }
        }

        private bool IsiOS7OrLater
        {
            get
            {
                // This dereferences the current device, so it must not be called before
                // SetDeviceInfo has supplied one.
                return this.CurrentDevicePlatform == DevicePlatform.iOS && this.currentDeviceInfo.OsInfo.Version.Major >= 7;
            }
        }

        private bool IsWP8
        {
            get
            {
                return this.CurrentDevicePlatform == DevicePlatform.WP8;
            }
        }

        /// <summary>
        /// Called when imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // The handlers are attached once, after MEF sets the imports, because those services
            // are null in the constructor.
            this.SimulatorLoadService.SimulatorLoaded += this.OnSimulatorLoaded;
            this.NotificationService.Vibrating += this.OnVibrating;
            this.SplashScreenService.SplashScreenShowing += this.OnShowSplashScreen;
            this.SplashScreenService.SplashScreenHiding += this.OnHideSplashScreen;
        }

        /// <summary>
        /// Loads the simulator.
        /// </summary>
        public void LoadSimulator()
        {
            this.ShowSplashScreen();
            this.IsBusy = true;
            this.SimulatorLoadService.LoadSimulator(this.currentDeviceInfo);
        }

        /// <summary>
        /// Unloads the simulator.
        /// </summary>
        public void UnloadSimulator()
        {
            // The content is cleared before unloading, so the view stops showing an element that
            // is being torn down.
            this.SimulatorContent = null;
            this.SimulatorLoadService.UnloadSimulator();
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            this.SimulatorLoadService.RefreshSimulator();
        }

        /// <summary>
        /// Takes a screenshot of the simulator.
        /// </summary>
        public void TakeScreenshot()
        {
            // When the dialog is cancelled it returns null, and no screenshot is taken.
            var file = this.FileDialogService.BrowseForFileToSave(
                string.Empty,
                new FileTypeFilter("Image files", new [] { "png" }));
            if (file != null)
            {
                // The screenshot task is started and not awaited, so this method returns before
                // the file is written.
                this.ScreenshotProvider.TakeScreenshotAsync(file.FullPath);
            }
        }

        /// <summary>
        /// Reloads this instance.
        /// </summary>
        public void Reload()
        {
            // A reload requested while loading is deferred. OnSimulatorLoaded runs it once the
            // current load finishes, and repeated requests collapse into that one reload.
            if (this.IsBusy)
            {
                this.shouldReload = true;
            }
            else
            {
                this.UnloadSimulator();
                this.LoadSimulator();
            }
        }

        /// <summary>
        /// Resets the zoom to default.
        /// </summary>
        public void ResetZoomToDefault()
        {
            this.Zoom = DefaultZoom;
        }

        /// <summary>
        /// Sets the device info.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        public void SetDeviceInfo(ISimulatorDeviceDefinition deviceInfo)
        {
            // The order matters. The device must be set first, because the orientation, frame,
            // status bar and splash updates all read it, and the zoom key depends on it.
            this.CurrentDeviceDefinition = deviceInfo;
            this.OnOrientationChanged();
            this.UpdateFrame();
            this.UpdateStatusBar();
            this.UpdateSplashScreenImage();
            this.OnZoomChanged();
            this.RaisePropertyChanged(() => this.IsCustomDeviceDefinitionSelected);
        }

        /// <summary>
        /// Resets the position of the Multi-Touch origin to the center of the screen.
        /// </summary>
        public void ResetMultiTouchOrigin()
        {
            // Remote web server projects never change the touch origin. Both reset and set return
            // here without touching state.
            if (this.Configuration.IsRemoteWebServerProject())
            {
                return;
            }

            // The point (-1, -1) makes IsOriginTouchCursorVisible false and skips the cursor
            // shift. It is also sent to the page as the reset value.
            var invalidPosition = new Point(-1, -1);
            this.SetMultiTouchOrigin(invalidPosition, invalidPosition, invalidPosition, 0);
        }

        /// <summary>
        /// Sets the position of the Multi-Touch origin based on the specified positions.
        /// </summary>
        /// <param name="clientPos">The position relative to the window client area.</param>
        /// <param name="pagePos">The position relative to the HTML document.</param>
        /// <param name="screenPos">The screen position of the client area of the window.</param>
        /// <param name="contentWidth">The width of the simulator screen content.</param>
        public void SetMultiTouchOrigin(Point clientPos, Point pagePos, Point screenPos, int contentWidth)
        {
            if (this.Configuration.IsRemoteWebServerProject())
            {
                return;
            }

            // An X of -1 marks an unset origin, and the reset path passes it. It must not be
            // shifted, or it would turn into a real position near an edge.
            if (clientPos.X != -1)
            {
                int shiftDistance = GetCursorShiftDistance((int)clientPos.X, contentWidth);
                // The same shift is applied to the client, page and screen positions, so all three
                // still describe one point when they reach the page script.
                clientPos.X += shiftDistance;
                pagePos.X += shiftDistance;
                screenPos.X += shiftDistance;
            }

            // The script is sent, and change notifications are raised, only when the client
            // position actually changes. Setting the same point again is a no-op.
            if (!this.touchOriginClientPosition.Equals(clientPos))
            {
                this.touchOriginClientPosition = clientPos;
                this.RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => this.OriginTouchCursorPosition));
                this.RaisePropertyChanged(PropertySupport.ExtractPropertyName(() => this.IsOriginTouchCursorVisible));

                // Before the simulator is initialized only the local cursor state is updated. The
                // page receives the origin on a later call after loading.
                if (this.SimulatorLoadService.Simulator.IsInitialized)
                {
                    // The invariant culture keeps the decimal separator as '.', so the coordinates
                    // stay valid JavaScript on machines with comma-decimal cultures.
                    var script = string.Format(System.Globalization.CultureInfo.InvariantCulture, SetTouchOriginCommand, clientPos.X, clientPos.Y, pagePos.X, pagePos.Y, screenPos.X, screenPos.Y);
                    this.SimulatorLoadService.Simulator.ExecuteScript(script);
                }
            }
        }

        private void UpdateFrame()
        {
            this.FrameWidth = this.currentDeviceInfo.Size.FrameWidth;
            this.FrameHeight = this.currentDeviceInfo.Size.FrameHeight;
            this.FrameImage = GetImageSource(this.currentDeviceInfo.FrameImage);
        }

        private bool CanInspectElement()
        {
            // A NaN coordinate in the stored position disables the command. Inspection also
            // requires an initialized simulator.
            return !double.IsNaN(this.InspectElementPosition.X)
                && !double.IsNaN(this.InspectElementPosition.Y)
                && this.SimulatorLoadService.Simulator != null
                && this.SimulatorLoadService.Simulator.IsInitialized;
        }

        private void OnInspectElement()
        {
            this.SimulatorLoadService.InspectElement(this.InspectElementPosition);
        }

        private void OnSimulatorLoaded(object sender, EventArgs e)
        {
            // IsBusy is cleared before the pending reload runs. Otherwise Reload would see the
            // busy flag again and defer once more.
            this.IsBusy = false;
            if (this.shouldReload)
            {
                this.shouldReload = false;
                // The content of the discarded load is never shown. The splash screen stays up
                // through the reload, because ShowSplashScreen returns early while it is visible.
                this.Reload();
            }
            else
            {
                this.SimulatorContent = this.SimulatorLoadService.Simulator.Element;
                // After a successful load the transparency forced during the splash screen is
                // kept. Only the splash service's hide event and the Android timer restore it.
                this.HideSplashScreen(shouldRestoreStatusBarState: false);
            }
        }

        private void UpdateStatusBar()
        {
            // Transparency is decided here from the platform and OS version, then changed only
            // while the splash screen is visible.
            this.IsStatusBarTransparent = this.currentDeviceInfo.DevicePlatform == DevicePlatform.iOS && this.currentDeviceInfo.OsInfo.Version >= VersionConstants.TransparentStatusBarVersion;
            this.IsStatusBarLightContent = null;
            this.StatusBarImage = this.GetCurrentStatusBarImage(this.CurrentOrientation);
            this.StatusBarHeight = this.currentDeviceInfo.StatusBar.Height;
            this.IsStatusBarVisible = this.ShouldShowStatusBar();
        }

        private void OnZoomChanged()
        {
            RaisePropertyChanged(() => this.Zoom);
            RaisePropertyChanged(() => this.IsZoomed);
            RaisePropertyChanged(() => this.ScaleTransformFactor);
            RaisePropertyChanged(() => this.ScaledWidth);
            RaisePropertyChanged(() => this.ScaledHeight);
            RaisePropertyChanged(() => this.ScaledStatusBarHeight);
        }

        private void OnOrientationChanged()
        {
            var currentOrientation = this.CurrentOrientation;
            this.SetCurrentScreenSize(currentOrientation);
            this.StatusBarImage = this.GetCurrentStatusBarImage(currentOrientation);
            int orientationAngle = 0;
            switch (currentOrientation)
            {
                case Orientation.LandscapeLeft:
                    orientationAngle = 90;
                    break;
                case Orientation.PortraitUpsideDown:
                    orientationAngle = 180;
                    break;
                case Orientation.LandscapeRight:
                    // Only the orientations listed here rotate the frame. Any other value,
                    // including a portrait one, leaves the angle at 0.
                    orientationAngle = -90;
                    break;
                default:
                    break;
            }

            // The splash image depends on orientation, so it is reloaded only while the splash
            // screen is visible.
            if (this.IsSplashScreenVisible)
            {
                this.UpdateSplashScreenImage();
            }

            this.OrientationAngle = orientationAngle;
        }

        private void SetCurrentScreenSize(Orientation orientation)
        {
            var currentOrientation = this.SupportedOrientations;

            var screenRotationAngle = 0;
            // Portrait and upside-down portrait are checked against the project's Portrait flag.
            // Every other orientation, including LandscapeRight, is checked against the
            // Landscape flag.
            if (orientation == Orientation.Portrait || orientation == Orientation.PortraitUpsideDown)
            {
                // A project with no orientation flags behaves as if every orientation were
                // supported, so the screen simply follows the device.
                if (currentOrientation.HasFlag(MobileInterfaceOrientations.Portrait) || currentOrientation == MobileInterfaceOrientations.None)
                {
                    this.ScreenWidth = this.currentDeviceInfo.Size.ScreenWidth;
                    this.ScreenHeight = this.currentDeviceInfo.Size.ScreenHeight;
                }
                else
                {
                    // The app does not support portrait, so its content stays docked in landscape.
                    // The width and height are swapped, and the screen is rotated to counter the
                    // device rotation.
                    this.ScreenWidth = this.currentDeviceInfo.Size.ScreenHeight;
                    this.ScreenHeight = this.currentDeviceInfo.Size.ScreenWidth;
                    screenRotationAngle = this.GetScreenRotationAngle(orientation, MobileInterfaceOrientations.Landscape);
                }
            }
            else
            {
                if (currentOrientation.HasFlag(MobileInterfaceOrientations.Landscape) || currentOrientation == MobileInterfaceOrientations.None)
                {
                    this.ScreenWidth = this.currentDeviceInfo.Size.ScreenHeight;
                    this.ScreenHeight = this.currentDeviceInfo.Size.ScreenWidth;
                }
                else
                {
                    // The app does not support landscape, so its content stays in portrait
                    // dimensions and is rotated to match the landscape device instead.
                    this.ScreenWidth = this.currentDeviceInfo.Size.ScreenWidth;
                    this.ScreenHeight = this.currentDeviceInfo.Size.ScreenHeight;
                    screenRotationAngle = this.GetScreenRotationAngle(orientation, MobileInterfaceOrientations.Portrait);
                }
            }

            this.ScreenRotationAngle = screenRotationAngle;
        }

        private int GetScreenRotationAngle(Orientation orientation, MobileInterfaceOrientations dockedOrientation)
        {
            // This returns 90 or -90 only when the content is docked in an orientation other than
            // the one the device is in. In every other case it returns 0.
            if ((dockedOrientation == MobileInterfaceOrientations.Portrait && orientation == Orientation.LandscapeLeft) ||
                (dockedOrientation == MobileInterfaceOrientations.Landscape && orientation == Orientation.Portrait))
            {
                return 90;
            }

            if ((dockedOrientation == MobileInterfaceOrientations.Portrait && orientation == Orientation.LandscapeRight) ||
                (dockedOrientation == MobileInterfaceOrientations.Landscape && orientation == Orientation.PortraitUpsideDown))
            {
                return -90;
            }

            return 0;
        }

        private bool ShouldShowStatusBar()
        {
            // Custom devices never show a status bar. Other platforms and iOS 7 or later always
            // show one, and older iOS hides it only when the configured style is Hidden.
            return !this.IsCustomDeviceDefinitionSelected && (this.CurrentDevicePlatform != DevicePlatform.iOS || this.currentDeviceInfo.OsInfo.Version >= VersionConstants.iOS70 || this.Configuration.StatusBarStyle != iOSStatusBarStyle.Hidden);
        }

        private string GetCurrentStatusBarImage(Orientation orientation)
        {
            var currentOrientation = this.SupportedOrientations;
            StatusBarInfo statusBar = this.currentDeviceInfo.StatusBar;

            // The image choice follows the same docking rules as SetCurrentScreenSize, so the
            // status bar image matches the dimensions of the content.
            if (orientation == Orientation.Portrait || orientation == Orientation.PortraitUpsideDown)
            {
                if (currentOrientation.HasFlag(MobileInterfaceOrientations.Portrait) || currentOrientation == MobileInterfaceOrientations.None)
                {
                    return GetImageSource(statusBar.VerticalImage);
                }
                else
                {
                    return GetImageSource(statusBar.HorizontalImage);
                }
            }

            if (currentOrientation.HasFlag(MobileInterfaceOrientations.Landscape) || currentOrientation == MobileInterfaceOrientations.None)
            {
                return GetImageSource(statusBar.HorizontalImage);
            }
            else
            {
                return GetImageSource(statusBar.VerticalImage);
            }
        }

        private string GetImageSource(string relativeSource)
        {
            return relativeSource;
        }

        private void OnVibrating(object sender, EventArgs e)
        {
            // The vibrate notification is marshalled to the imported context, so handlers of
            // Vibrating run there.
            this.SynchronizationContext.Post(() => { this.RaiseVibrating(); });
        }

        private void ForceStatusBarState()
        {
            if (this.IsiOS7OrLater)
            {
                // This is required to handle the cases when a custom status bar theme is setup.
                this.statusBarTransparencyOriginalValue = this.IsStatusBarTransparent;
                this.IsStatusBarTransparent = true;
            }
            else if (this.IsWP8)
            {
                this.IsStatusBarVisible = false;
            }
        }

        private void RestoreStatusBarState(bool shouldRestoreStatusBarState)
        {
            if (this.IsiOS7OrLater)
            {
                if (shouldRestoreStatusBarState)
                {
                    // This is required to handle the cases when a custom status bar theme is setup.
                    this.IsStatusBarTransparent = this.statusBarTransparencyOriginalValue;
                }
            }
            else if (this.IsWP8)
            {
                this.IsStatusBarVisible = this.ShouldShowStatusBar();
            }
        }

        private System.Timers.Timer InitSplashScreenTimer()
        {
            var timer = new System.Timers.Timer(SplashScreenAndroidDelayMilliseconds);
            // With AutoReset off, the timer fires only once per Start. Elapsed runs on a
            // thread-pool thread, not through the synchronization context.
            timer.AutoReset = false;
            timer.Elapsed += OnSplashScreenDelayElapsed;
            return timer;
        }

        private void UpdateSplashScreenImage()
        {
            if (this.Configuration.IsLocalFileSystemProject())
            {
                // Get current splash screen properties
                SplashScreenProperties properties = this.SplashScreenPropertiesProvider.GetSplashScreenProperties(this.currentDeviceInfo, this.CurrentOrientation, this.Configuration.BasePath);
                if (properties != null)
                {
                    // Set current splash screen properties
                    this.currentSplashScreenProperties = properties;

                    // Reload splash screen image and settings
                    this.RaisePropertyChanged(() => this.SplashScreenBackgroundColor);
                    this.RaisePropertyChanged(() => this.SplashScreenImageSource);
                    this.RaisePropertyChanged(() => this.SplashScreenImageStretch);
                }
            }
        }

        private void ShowSplashScreen()
        {
            // This guard keeps the saved transparency value from being overwritten with the forced
            // value when show is called twice.
            if (this.IsSplashScreenVisible)
            {
                return;
            }

            this.IsSplashScreenVisible = true;
            try
            {
                this.UpdateSplashScreenImage();
            }
            catch (Exception exception)
            {
                // If the splash image fails to load, the splash screen is left hidden, and no
                // timer or status bar change is applied.
                this.Logger.LogException(exception);
                this.IsSplashScreenVisible = false;
                return;
            }

            if (this.CurrentDevicePlatform == DevicePlatform.Android)
            {
                // Android has no status bar forcing. Its splash screen hides itself after the
                // timer delay instead of waiting for a hide event.
                this.splashScreenTimer.Value.Start();
            }
            else
            {
                this.ForceStatusBarState();
            }

            this.RefreshOrientation();
        }

        private void RefreshOrientation()
        {
            // Force orientation to reload if necessary
            if (IsWP8)
            {
                // Only landscape needs a refresh, because portrait gives the same layout whether
                // or not the splash screen is visible.
                if (CurrentOrientation == Orientation.LandscapeLeft || CurrentOrientation == Orientation.LandscapeRight)
                {
                    this.OnOrientationChanged();
                }
            }
        }

        private void OnSplashScreenDelayElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.HideSplashScreen();
        }

        private void OnShowSplashScreen(object sender, EventArgs e)
        {
            // Splash events may come from other threads, so the work is posted to the imported
            // synchronization context before it touches bindable state.
            this.SynchronizationContext.Post(() => this.ShowSplashScreen());
        }

        private void HideSplashScreen(bool shouldRestoreStatusBarState = true)
        {
            if (this.IsSplashScreenVisible)
            {
                this.IsSplashScreenVisible = false;

                this.RestoreStatusBarState(shouldRestoreStatusBarState);
                // The check on IsValueCreated avoids creating the timer just to stop it on
                // platforms that never started it.
                if (this.splashScreenTimer.IsValueCreated)
                {
                    this.splashScreenTimer.Value.Stop();
                }

                this.RefreshOrientation();
            }
        }

        private void OnHideSplashScreen(object sender, EventArgs e)
        {
            this.SynchronizationContext.Post(() => this.HideSplashScreen());
        }

        private void RaiseVibrating()
        {
            this.Vibrating?.Invoke(this, EventArgs.Empty);
        }

        private double GetZoomFromSettings()
        {
            return this.Settings.GetDoubleValue(this.ZoomSettingName);
        }

        private static int GetCursorShiftDistance(int touchX, int contentWidth)
        {
            int shiftDistance;
            // Integer division halves the width, so with a content width of 301 the midpoint is
            // 150 and a touch at 150 counts as the right half.
            int midPointX = contentWidth / 2;
            if (touchX < midPointX)
            {
                // The cursor is moved one cursor size away from the touch point, toward the nearer
                // edge of the content. A touch left of the middle moves left; otherwise it moves
                // right.
                shiftDistance = -Constants.TouchCursorSize;
                if (shiftDistance + touchX < 0)
                {
                    // This clamps the shift so the point never goes past the left edge. For
                    // example, a touch at X = 10 with a cursor size of 32 is shifted by -10, to 0,
                    // instead of -32.
                    shiftDistance = -touchX;
                }
            }
            else
            {
                shiftDistance = Constants.TouchCursorSize;
                if (shiftDistance + touchX > contentWidth)
                {
                    // This clamps the shift so the point never goes past the right edge. For
                    // example, with a width of 320 and a touch at 300, the shift is 20 instead of
                    // 32, which lands on 320.
                    shiftDistance = contentWidth - touchX;
                }
            }

            return shiftDistance;
        }
    }
}
