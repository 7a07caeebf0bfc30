namespace Telerik.BlackDragon.Client.Simulator
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Telerik.BlackDragon.Client.Simulator.Services;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;

    /// <summary>
    /// The simulated device: its frame, its status bar and the app's page, scaled by the zoom and
    /// turned with the orientation. The app's status bar calls (through the status bar service) set
    /// the bar it shows, and the device shakes when it vibrates.
    /// </summary>
    [Export]
    public partial class SimulatorView : UserControl
    {
        [ImportingConstructor]
        public SimulatorView(SimulatorViewModel viewModel, IStatusBarService statusBarService)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;

            // overlaysWebView reaches the service on the thread of the app's call, so each change
            // is applied on the view's thread.
            statusBarService.VisibilityChanged += (sender, e) => this.OnUIThread(() => viewModel.IsStatusBarVisible = e.Value);
            statusBarService.BackgroundColorChanged += (sender, e) => this.OnUIThread(() => viewModel.StatusBarBackgroundColor = e.Value);
            statusBarService.OverlaysWebViewChanged += (sender, e) => this.OnUIThread(() => viewModel.IsStatusBarTransparent = e.Value);
            statusBarService.ContentStyleChanged += (sender, e) => this.OnUIThread(() => viewModel.IsStatusBarLightContent = e.Value);
            viewModel.Vibrating += this.OnVibrating;
        }

        /// <summary>
        /// The status bar strip above the page, which screenshots draw on top of the page's capture.
        /// </summary>
        public FrameworkElement StatusBar
        {
            get { return this.StatusBarElement; }
        }

        private void OnUIThread(Action action)
        {
            this.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// A short shake of the device: a few quick moves to the side and back.
        /// </summary>
        private void OnVibrating(object sender, EventArgs e)
        {
            var shake = new DoubleAnimation(0, 8, TimeSpan.FromMilliseconds(40))
            {
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(4)
            };
            this.ShakeTransform.BeginAnimation(TranslateTransform.XProperty, shake);
        }
    }
}
